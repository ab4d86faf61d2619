// Stand-in for Unity's ParticleSystem (with its modules and MinMaxGradient) and ParticleSystemShapeType, written from this project's calls.
namespace UnityEngine
{
	public enum ParticleSystemShapeType
	{
		Sphere = 0,
		Hemisphere = 2,
		Cone = 4,
		Box = 5
	}

	public enum ParticleSystemStopAction
	{
		None = 0,
		Disable = 1
	}

	// Simulates nothing; keeps its play state and the module settings. Like Unity, the
	// modules are small structs that read and write through to their particle system. With
	// playOnAwake (off unless a prefab sets it) it plays from the start when its object comes on;
	// one that does not loop stops after its duration, and with stopAction Disable then switches
	// its object off, as a pooled one-shot effect does.
	public sealed class ParticleSystem : Component
	{
		private bool playing;

		private bool playOnAwakeValue;
		private float durationValue = 5f;
		private bool loopValue = true;
		private ParticleSystemStopAction stopActionValue;

		private MinMaxGradient startColorValue = new MinMaxGradient(Color.white);
		private bool emissionEnabled = true;
		private ParticleSystemShapeType shapeTypeValue = ParticleSystemShapeType.Cone;
		private float shapeAngle = 25f;
		private float shapeLength = 5f;
		private float shapeRadius = 1f;
		private MinMaxGradient colorOverLifetimeValue = new MinMaxGradient(Color.white);

		public MainModule main
		{
			get { return new MainModule(this); }
		}

		public EmissionModule emission
		{
			get { return new EmissionModule(this); }
		}

		public ShapeModule shape
		{
			get { return new ShapeModule(this); }
		}

		public ColorOverLifetimeModule colorOverLifetime
		{
			get { return new ColorOverLifetimeModule(this); }
		}

		// Playback position, in seconds.
		public float time { get; set; }

		public bool isPlaying
		{
			get { return playing; }
		}

		public void Play()
		{
			playing = true;
		}

		public void Stop()
		{
			playing = false;
		}

		private void OnEnable()
		{
			if (playOnAwakeValue)
			{
				time = 0f;
				playing = true;
			}
		}

		private void Update()
		{
			if (!playing)
			{
				return;
			}
			time += Time.deltaTime;
			if (!loopValue && time >= durationValue)
			{
				playing = false;
				if (stopActionValue == ParticleSystemStopAction.Disable)
				{
					gameObject.SetActive(false);
				}
			}
		}

		// No particles are simulated.
		public void Emit(int count)
		{
		}

		public struct MainModule
		{
			private readonly ParticleSystem system;

			internal MainModule(ParticleSystem system)
			{
				this.system = system;
			}

			public MinMaxGradient startColor
			{
				get { return system.startColorValue; }
				set { system.startColorValue = value; }
			}

			public bool playOnAwake
			{
				get { return system.playOnAwakeValue; }
				set { system.playOnAwakeValue = value; }
			}

			public float duration
			{
				get { return system.durationValue; }
				set { system.durationValue = value; }
			}

			public bool loop
			{
				get { return system.loopValue; }
				set { system.loopValue = value; }
			}

			public ParticleSystemStopAction stopAction
			{
				get { return system.stopActionValue; }
				set { system.stopActionValue = value; }
			}
		}

		public struct EmissionModule
		{
			private readonly ParticleSystem system;

			internal EmissionModule(ParticleSystem system)
			{
				this.system = system;
			}

			public bool enabled
			{
				get { return system.emissionEnabled; }
				set { system.emissionEnabled = value; }
			}
		}

		public struct ShapeModule
		{
			private readonly ParticleSystem system;

			internal ShapeModule(ParticleSystem system)
			{
				this.system = system;
			}

			public ParticleSystemShapeType shapeType
			{
				get { return system.shapeTypeValue; }
				set { system.shapeTypeValue = value; }
			}

			public float angle
			{
				get { return system.shapeAngle; }
				set { system.shapeAngle = value; }
			}

			public float length
			{
				get { return system.shapeLength; }
				set { system.shapeLength = value; }
			}

			public float radius
			{
				get { return system.shapeRadius; }
				set { system.shapeRadius = value; }
			}
		}

		public struct ColorOverLifetimeModule
		{
			private readonly ParticleSystem system;

			internal ColorOverLifetimeModule(ParticleSystem system)
			{
				this.system = system;
			}

			public MinMaxGradient color
			{
				get { return system.colorOverLifetimeValue; }
				set { system.colorOverLifetimeValue = value; }
			}
		}

		// One colour, or a random colour between two.
		public struct MinMaxGradient
		{
			public MinMaxGradient(Color color) : this()
			{
				this.color = color;
				colorMin = color;
				colorMax = color;
			}

			public Color color { get; set; }

			public Color colorMin { get; set; }

			public Color colorMax { get; set; }

			public static implicit operator MinMaxGradient(Color color)
			{
				return new MinMaxGradient(color);
			}
		}
	}
}
