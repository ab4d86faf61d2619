/*
 * Declares an initialization exception and QSCommandHandler, an empty abstract MonoBehaviour base.
 */
using System;
using UnityEngine;

namespace peltavik {
public class InitializationException : Exception
{
    /// <summary>
    /// Internal: only this assembly creates it, here wrapping the causing exception.
    /// </summary>
    internal InitializationException(string What, Exception InnerException)
        : base(What, InnerException){}

    internal InitializationException(string What)
        : base(What){}
}


public abstract class QSCommandHandler : MonoBehaviour{

}
}
