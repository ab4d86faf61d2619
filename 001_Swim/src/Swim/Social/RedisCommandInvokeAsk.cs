/*
 * Runs one command with a key and arguments on the native Redis connection chosen by RedisID, then
 * stores the returned strings, error code and status. The constructor takes every input and is
 * internal, and there is no parameterless constructor, so these asks go through AskManager.AddAsk
 * rather than CreateAsk.
 */
using AOT;
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Swim.Social
{
	public class RedisCommandInvokeAsk : Ask
	{
		#region Native

		readonly int RedisID;
		readonly string Command;
		readonly string Key;
		readonly string[] Arguments;

		/// <summary>
		/// A null Command, Key or argument entry becomes an empty string. The replacement writes
		/// into the array passed in, so the caller's array changes too. A null Arguments array
		/// makes the loop throw.
		/// </summary>
		internal RedisCommandInvokeAsk(int RedisID, string Command, string Key, string[] Arguments)
		{
			this.RedisID = RedisID;
			this.Command = Internal.Utils.NotNullString(Command);
			this.Key = Internal.Utils.NotNullString(Key);
			this.Arguments = Arguments;

			for (int i = 0; i < this.Arguments.Length; ++i)
			{
				this.Arguments[i] = Internal.Utils.NotNullString(this.Arguments[i]);
			}
		}

		protected override void OnExecutionStart()
		{
			// No label is offered for this ask, so an empty string takes its place. The argument
			// count comes from the array length.
			Internal.NativeRedisFunctions.RedisCommandInvoke(
				AskID, string.Empty, m_cachedCallback_OnRedisCommandInvokeComplete, RedisID, Command, Key, Arguments, Arguments.Length);
		}

		internal void OnRedisCommandInvokeComplete(string Label, string[] ResultStrings, int ErrorCode, bool Succeded)
		{
			Result_Label = Label;
			Result_Strings = ResultStrings;
			Result_ErrorCode = ErrorCode;
			Result_Status = Succeded;
			MarkAsFinished();
		}

		/// <summary> If the command we sent back strings, then they are in this member </summary>
		public string[] Result_Strings { get; private set; }
		/// <summary> If the command had any error code (i.e. execution wrong, no permissions, etc). </summary>
		public int Result_ErrorCode { get; private set; }
		/// <summary> If the command was succeded or not </summary>
		public bool Result_Status { get; private set; }

		#endregion

		#region Callbacks
		private static readonly Internal.NativeRedisFunctions.RedisCommandInvokeDelegate m_cachedCallback_OnRedisCommandInvokeComplete = Callback_OnRedisCommandInvokeComplete;

		[MonoPInvokeCallback(typeof(Internal.NativeRedisFunctions.RedisCommandInvokeDelegate))]
		static void Callback_OnRedisCommandInvokeComplete(uint AskID, [MarshalAs(UnmanagedType.LPStr)] string Label, 
			IntPtr ResultStrings, int ErrorCode, bool Succeded)
		{
			// The string array wrapper is disposed when the using block ends, so GetStrings runs
			// inside it to copy the results out first. The wrapper is built and disposed even when
			// no ask matches.
			using (SCStringArray StringArray = new SCStringArray(ResultStrings))
			{
				RedisCommandInvokeAsk Ask = SocialSDK.Instance.Asks.FindAndRemoveAskWithID<RedisCommandInvokeAsk>(AskID);
				if ( Ask == null )
				{
					Debug.LogError("Callback_OnRedisCommandInvokeComplete: Ask not found with id: " + AskID);
				}
				else
				{
					Ask.OnRedisCommandInvokeComplete(Label, StringArray.GetStrings(), ErrorCode, Succeded);
				}
			}
		}
		#endregion
	}
}
