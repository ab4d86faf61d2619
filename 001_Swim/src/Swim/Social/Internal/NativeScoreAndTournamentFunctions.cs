/*
 * Declares the native score and tournament requests. Each request starts with a caller-chosen
 * AskID and an ANSI Label. It finishes later through a delegate that the native side calls with
 * the same AskID and Label, a raw pointer to the result and a success flag. Score data goes in
 * either as one BoardKey and Score pair or as a BaseDataArray of entries. Results come back as
 * IntPtr values, which the receiver wraps.
 */
using Swim.Social;
using System;
using System.Runtime.InteropServices;

namespace Swim.Social.Internal
{
    class NativeScoreAndTournamentFunctions
    {
        /// <summary>
        /// The native code calls the delegate after this call has returned. The delegate instance
        /// must therefore stay referenced in managed code until the callback runs, or the garbage
        /// collector may collect it.
        /// </summary>
        [DllImport("SocialSDKWrapper")]
        public static extern void AddScores(uint AskID, [MarshalAs(UnmanagedType.LPStr)] string Label, AddOrSetScoreCompleteDelegate Delegate, BaseDataArray Scores);

        [DllImport("SocialSDKWrapper")]
        public static extern void AddScore(uint AskID, [MarshalAs(UnmanagedType.LPStr)] string Label, AddOrSetScoreCompleteDelegate Delegate, uint BoardKey, uint Score);

        [DllImport("SocialSDKWrapper")]
        public static extern void SetScores(uint AskID, [MarshalAs(UnmanagedType.LPStr)] string Label, AddOrSetScoreCompleteDelegate Delegate, BaseDataArray Scores);

        [DllImport("SocialSDKWrapper")]
        public static extern void SetScore(uint AskID, [MarshalAs(UnmanagedType.LPStr)] string Label, AddOrSetScoreCompleteDelegate Delegate, uint BoardKey, uint Score);

        [DllImport("SocialSDKWrapper")]
        public static extern void GetScores(uint AskID, [MarshalAs(UnmanagedType.LPStr)] string Label, GetScoreCompleteDelegate Delegate, GetScoresAskDataCollection AskDataCollection);

        [DllImport("SocialSDKWrapper")]
        public static extern void GetTournament(uint AskID, [MarshalAs(UnmanagedType.LPStr)] string Label, GetTournamentDelegate Delegate, int TournamentID);

        [DllImport("SocialSDKWrapper")]
        public static extern void GetPlayerTournaments(uint AskID, [MarshalAs(UnmanagedType.LPStr)] string Label, GetPlayerTournamentsDelegate Delegate);

        [DllImport("SocialSDKWrapper")]
        public static extern void JoinTournament(uint AskID, [MarshalAs(UnmanagedType.LPStr)] string Label, JoinTournamentDelegate Delegate, int TournamentID, int LeagueID);

        [DllImport("SocialSDKWrapper")]
        public static extern void ListTournaments(uint AskID, [MarshalAs(UnmanagedType.LPStr)] string Label, ListTournamentsDelegate Delegate);

        [DllImport("SocialSDKWrapper")]
        public static extern void ListFutureTournaments(uint AskID, [MarshalAs(UnmanagedType.LPStr)] string Label, ListFutureTournamentsDelegate Delegate, int Amount);


        /// <summary>
        /// Callback pointers are plain IntPtr values rather than SafeHandle types, so no managed
        /// wrapper owns them until the receiver wraps them in a BaseData subclass.
        /// </summary>
        public delegate void AddOrSetScoreCompleteDelegate(uint AskID, [MarshalAs(UnmanagedType.LPStr)] string Label, IntPtr ScoreDataArrayPtr, bool Succeded);

        public delegate void GetPlayerTournamentsDelegate(uint AskID, [MarshalAs(UnmanagedType.LPStr)] string Label, IntPtr TournamentsPtr, bool Succeded);

        /// <summary>
        /// GetScores answers with two pointers, one for players and one for the score responses,
        /// both covered by one success flag.
        /// </summary>
        public delegate void GetScoreCompleteDelegate(uint AskID, [MarshalAs(UnmanagedType.LPStr)] string Label, IntPtr PlayersArrayPtr, IntPtr GetScoresResponseArrayPtr, bool Succeded);

        public delegate void GetTournamentDelegate(uint AskID, [MarshalAs(UnmanagedType.LPStr)] string Label, IntPtr TournamentPtr, bool Succeded);

        public delegate void JoinTournamentDelegate(uint AskID, [MarshalAs(UnmanagedType.LPStr)] string Label, IntPtr TournamentPtr, bool Succeded);

        public delegate void ListFutureTournamentsDelegate(uint AskID, [MarshalAs(UnmanagedType.LPStr)] string Label, IntPtr TournamentsPtr, bool Succeded);
        
        public delegate void ListTournamentsDelegate(uint AskID, [MarshalAs(UnmanagedType.LPStr)] string Label, IntPtr TournamentsPtr, bool Succeded);
    }
}
