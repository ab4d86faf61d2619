/*
 * Holds ready-made Unity coroutine yield instructions for common delays, so a coroutine can write
 * yield return CoroutineUtils.General.WaitFor500Ms instead of building a new wait object. General
 * exposes instances that are shared across all callers, while Realtime hands out a new object on
 * every read. Pick General for delays that should follow game time, and Realtime for delays that
 * should ignore it.
 */
using UnityEngine;

public static class CoroutineUtils
{
    /// <summary>
    /// Each field is created once, when the class is first used, and then reused by every coroutine
    /// that yields it. Yielding one of these therefore allocates nothing.
    /// </summary>
    public static class General
    {
        public static readonly WaitForEndOfFrame WaitForEndOfFrame = new WaitForEndOfFrame();
        public static readonly WaitForFixedUpdate WaitForFixedUpdate = new WaitForFixedUpdate();

        /// <summary>
        /// The constructor takes seconds while the field names give milliseconds, so 5f is 5000 ms
        /// and 0.01f is 10 ms. These waits run on scaled game time: with Time.timeScale at 0.5,
        /// WaitFor1000Ms lasts about two real seconds, and at timeScale 0 it never finishes.
        /// </summary>
        public static readonly WaitForSeconds WaitFor5000Ms = new WaitForSeconds(5f);
        public static readonly WaitForSeconds WaitFor4000Ms = new WaitForSeconds(4f);

        public static readonly WaitForSeconds WaitFor3500Ms = new WaitForSeconds(3.5f);
        public static readonly WaitForSeconds WaitFor3000Ms = new WaitForSeconds(3f);

        public static readonly WaitForSeconds WaitFor2600Ms = new WaitForSeconds(2.6f);
        public static readonly WaitForSeconds WaitFor2500Ms = new WaitForSeconds(2.5f);
        public static readonly WaitForSeconds WaitFor2000Ms = new WaitForSeconds(2f);
        public static readonly WaitForSeconds WaitFor1900Ms = new WaitForSeconds(1.9f);
        public static readonly WaitForSeconds WaitFor1500Ms = new WaitForSeconds(1.5f);
        public static readonly WaitForSeconds WaitFor1200Ms = new WaitForSeconds(1.2f);
        public static readonly WaitForSeconds WaitFor1000Ms = new WaitForSeconds(1f);
        public static readonly WaitForSeconds WaitFor900Ms = new WaitForSeconds(0.9f);
        public static readonly WaitForSeconds WaitFor800Ms = new WaitForSeconds(0.8f);
        public static readonly WaitForSeconds WaitFor700Ms = new WaitForSeconds(0.7f);
        public static readonly WaitForSeconds WaitFor500Ms = new WaitForSeconds(0.5f);
        public static readonly WaitForSeconds WaitFor250Ms = new WaitForSeconds(0.25f);
        public static readonly WaitForSeconds WaitFor300Ms = new WaitForSeconds(0.3f);
        public static readonly WaitForSeconds WaitFor200Ms = new WaitForSeconds(0.2f);
        public static readonly WaitForSeconds WaitFor100Ms = new WaitForSeconds(0.1f);
        public static readonly WaitForSeconds WaitFor50Ms = new WaitForSeconds(0.05f);
        public static readonly WaitForSeconds WaitFor10Ms = new WaitForSeconds(0.01f);
    }

    /// <summary>
    /// Each expression-bodied property builds a new WaitForSecondsRealtime on every read, so each
    /// yield gets its own instance and allocates one. These waits count unscaled real time and keep
    /// running while Time.timeScale is 0.
    /// </summary>
    public static class Realtime
    {
        public static WaitForSecondsRealtime WaitFor5000Ms => new WaitForSecondsRealtime(5.0f);
        public static WaitForSecondsRealtime WaitFor4000Ms => new WaitForSecondsRealtime(4.0f);
        public static WaitForSecondsRealtime WaitFor3000Ms => new WaitForSecondsRealtime(3.0f);
        public static WaitForSecondsRealtime WaitFor2000Ms => new WaitForSecondsRealtime(2.0f);
        public static WaitForSecondsRealtime WaitFor1500Ms => new WaitForSecondsRealtime(1.5f);
        public static WaitForSecondsRealtime WaitFor1250Ms => new WaitForSecondsRealtime(1.25f);
        public static WaitForSecondsRealtime WaitFor1200Ms => new WaitForSecondsRealtime(1.2f);
        public static WaitForSecondsRealtime WaitFor1000Ms => new WaitForSecondsRealtime(1f);
        public static WaitForSecondsRealtime WaitFor800Ms => new WaitForSecondsRealtime(0.8f);
        public static WaitForSecondsRealtime WaitFor700Ms => new WaitForSecondsRealtime(0.7f);
        public static WaitForSecondsRealtime WaitFor500Ms => new WaitForSecondsRealtime(0.5f);
        public static WaitForSecondsRealtime WaitFor300Ms => new WaitForSecondsRealtime(0.3f);
        public static WaitForSecondsRealtime WaitFor250Ms => new WaitForSecondsRealtime(0.25f);
        public static WaitForSecondsRealtime WaitFor200Ms => new WaitForSecondsRealtime(0.2f);
        /// <summary>
        /// 0.15f seconds is 150 ms; this delay exists only in the Realtime set.
        /// </summary>
        public static WaitForSecondsRealtime WaitFor150Ms => new WaitForSecondsRealtime(0.15f);
        public static WaitForSecondsRealtime WaitFor100Ms => new WaitForSecondsRealtime(0.1f);
        public static WaitForSecondsRealtime WaitFor50Ms => new WaitForSecondsRealtime(0.05f);
    }
}
