// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour (coroutines and Invoke).
// A MonoBehaviour made with `new` has no gameObject and works as a plain object.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.m_Transform;

        public override string name
        {
            get => m_GameObject is null ? base.name : m_GameObject.name;
            set { if (m_GameObject is null) base.name = value; else m_GameObject.name = value; }
        }

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb) Scene.EnabledChanged(mb);
            }
        }

        public bool isActiveAndEnabled => m_Enabled && (m_GameObject is null || m_GameObject.activeInHierarchy);
    }

    public class MonoBehaviour : Behaviour
    {
        // Lifecycle state: Awake has run, Start has run, OnEnable has run (and OnDisable not since).
        [NonSerialized] internal bool m_Awoken;
        [NonSerialized] internal bool m_Started;
        [NonSerialized] internal bool m_OnEnabled;

        public Coroutine StartCoroutine(IEnumerator routine) => Scene.StartCoroutine(this, routine);
        public void StopCoroutine(IEnumerator routine) => Scene.StopCoroutines(this, co => co.routine == routine);

        public void Invoke(string methodName, float time) => Scene.Invoke(this, methodName, time);
        public void CancelInvoke(string methodName) => Scene.CancelInvoke(this, methodName);
    }
}
