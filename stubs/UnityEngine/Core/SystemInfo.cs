// Stand-in for Unity's SystemInfo API, written from this project's calls.
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	// Describes the machine the game runs on.
	public static class SystemInfo
	{
		public static string deviceModel
		{
			get
			{
				string model = ReadFirstLine("/sys/devices/virtual/dmi/id/product_name");
				return string.IsNullOrEmpty(model) ? RuntimeInformation.OSArchitecture + " computer" : model;
			}
		}

		public static string deviceName
		{
			get { return Environment.MachineName; }
		}

		// Made once and kept in the persistent data folder, so it stays the same for that folder.
		public static string deviceUniqueIdentifier
		{
			get
			{
				string file = Path.Combine(Application.persistentDataPath, "deviceUniqueIdentifier.txt");
				string id = ReadFirstLine(file);
				if (string.IsNullOrEmpty(id))
				{
					id = Guid.NewGuid().ToString("N");
					File.WriteAllText(file, id);
				}
				return id;
			}
		}

		public static string operatingSystem
		{
			get { return RuntimeInformation.OSDescription; }
		}

		public static int processorCount
		{
			get { return Environment.ProcessorCount; }
		}

		// In MHz, from /proc/cpuinfo; 0 when the system does not say.
		public static int processorFrequency
		{
			get
			{
				try
				{
					foreach (string line in File.ReadLines("/proc/cpuinfo"))
					{
						if (line.StartsWith("cpu MHz", StringComparison.Ordinal))
						{
							double mhz;
							string value = line.Substring(line.IndexOf(':') + 1).Trim();
							if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out mhz))
							{
								return (int)mhz;
							}
						}
					}
				}
				catch (IOException)
				{
				}
				catch (UnauthorizedAccessException)
				{
				}
				return 0;
			}
		}

		// In megabytes.
		public static int systemMemorySize
		{
			get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
		}

		// Nothing is rendered, so every format will do.
		public static bool SupportsRenderTextureFormat(RenderTextureFormat format)
		{
			return true;
		}

		private static string ReadFirstLine(string file)
		{
			try
			{
				if (File.Exists(file))
				{
					using (StreamReader reader = new StreamReader(file))
					{
						string line = reader.ReadLine();
						return line == null ? null : line.Trim();
					}
				}
			}
			catch (IOException)
			{
			}
			catch (UnauthorizedAccessException)
			{
			}
			return null;
		}
	}
}
