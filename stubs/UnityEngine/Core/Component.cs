// Stand-in for Unity's Component, Behaviour and MonoBehaviour API, written from this project's calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	// Something attached to a GameObject. Lifecycle messages (Awake, OnEnable, Start, Update,
	// LateUpdate, FixedUpdate, OnDisable, OnDestroy, OnTrigger*, OnCollision*, ...) are found by
	// reflection on any subclass, public or not, like Unity does.
	public class Component : Object
	{
		[NonSerialized] internal GameObject m_GameObject;
		// Lifecycle state kept by EngineHost.
		[NonSerialized] internal bool m_Awoken;
		[NonSerialized] internal bool m_Started;
		[NonSerialized] internal bool m_EnabledCalled;

		public GameObject gameObject
		{
			get { return m_GameObject; }
		}

		public Transform transform
		{
			get { return m_GameObject != null ? m_GameObject.m_Transform : null; }
		}

		// A component is named like its GameObject.
		public override string name
		{
			get { return m_GameObject != null ? m_GameObject.name : base.name; }
			set
			{
				if (m_GameObject != null)
				{
					m_GameObject.name = value;
				}
				else
				{
					base.name = value;
				}
			}
		}

		// Whether the engine treats it as enabled for OnEnable/Update (Behaviours can be switched off).
		internal virtual bool IsEnabledForLifecycle
		{
			get { return true; }
		}

		public T GetComponent<T>()
		{
			return m_GameObject.GetComponent<T>();
		}

		public Component GetComponent(Type type)
		{
			return m_GameObject.GetComponent(type);
		}

		// By the component type's name; null when no such component is attached.
		public Component GetComponent(string type)
		{
			foreach (Component c in m_GameObject.m_Components)
			{
				if (!c.m_Destroyed && (c.GetType().Name == type || c.GetType().FullName == type))
				{
					return c;
				}
			}
			return null;
		}

		// Used by the Plugins stand-ins (iTween).
		public T[] GetComponents<T>()
		{
			return m_GameObject.GetComponents<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return m_GameObject.GetComponentInChildren<T>();
		}

		public T GetComponentInParent<T>()
		{
			return m_GameObject.GetComponentInParent<T>();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return m_GameObject.GetComponentsInChildren<T>();
		}
	}

	// A component that can be enabled and disabled.
	public class Behaviour : Component
	{
		private bool m_Enabled = true;

		// Switching it on or off on an active object calls OnEnable or OnDisable.
		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
				{
					return;
				}
				m_Enabled = value;
				EngineHost.EnabledChanged(this);
			}
		}

		public bool isActiveAndEnabled
		{
			get { return m_Enabled && m_GameObject != null && m_GameObject.IsLive && !m_Destroyed; }
		}

		internal override bool IsEnabledForLifecycle
		{
			get { return m_Enabled; }
		}
	}

	// Base of the game's scripts: coroutines and delayed calls.
	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Coroutines.Start(this, routine);
		}

		// Runs the method of that name (returning IEnumerator) as a coroutine.
		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			IEnumerator routine = Messages.InvokeCoroutineMethod(this, methodName, value);
			if (routine == null)
			{
				return null;
			}
			return Coroutines.Start(this, routine);
		}

		public void StopCoroutine(Coroutine routine)
		{
			Coroutines.Stop(this, routine);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			Coroutines.Stop(this, routine);
		}

		public void StopAllCoroutines()
		{
			Coroutines.StopAll(this);
		}

		// Calls the method of that name after time seconds (scaled game time).
		public void Invoke(string methodName, float time)
		{
			Coroutines.Invoke(this, methodName, time);
		}
	}
}
