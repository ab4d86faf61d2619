/*
 * Empty MonoBehaviour that carries no data or logic of its own.
 */
using UnityEngine;

namespace peltavik.GameObjects
{
    public class QSObjectElement : MonoBehaviour
    {
    }
}
