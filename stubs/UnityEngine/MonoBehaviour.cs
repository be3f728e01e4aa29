// Stand-in for the Unity engine: Behaviour, MonoBehaviour (life cycle by reflection, coroutines), yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

public class Behaviour : Component {
	internal bool m_enabled = true;
	public bool enabled {
		get { return m_enabled; }
		set { if (m_enabled == value) return; m_enabled = value; if (this is MonoBehaviour) ((MonoBehaviour)this).SetEnabledState(value && gameObject != null && gameObject.activeInHierarchy); }
	}
}

public class MonoBehaviour : Behaviour {
	internal bool m_awake, m_started, m_enableCalled;
	internal List<Coroutine> m_coroutines = new List<Coroutine>();

	internal bool updatable { get { return !m_destroyed && m_enabled && m_awake && m_go != null && m_go.activeInHierarchy; } }

	internal void Wake() {
		if (!m_awake) { m_awake = true; Call("Awake", null); }
		if (m_enabled && !m_destroyed && m_go.activeInHierarchy) SetEnabledState(true);
	}
	internal void SetEnabledState(bool on) {
		if (on == m_enableCalled || m_destroyed || !m_awake) return;
		m_enableCalled = on;
		Call(on ? "OnEnable" : "OnDisable", null);
	}
	internal void Dispose() {
		if (m_destroyed) return;
		SetEnabledState(false);
		StopAllCoroutines();
		if (m_awake) Call("OnDestroy", null);
		m_destroyed = true;
	}

	// Calls a method of any visibility by name, with the value when it takes one; a coroutine method is started.
	internal bool Call(string methodName, object value) {
		MethodInfo m = Find(GetType(), methodName, value);
		if (m == null) return false;
		object r = Engine.Invoke(this, m, m.GetParameters().Length == 1 ? new object[] { value } : null);
		// Any message whose method returns an IEnumerator is run as a coroutine here, Awake and
		// Update included, while Unity runs Start that way but not Awake or Update.
		if (r is IEnumerator && !m_destroyed) StartCoroutine((IEnumerator)r);
		return true;
	}
	static Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();
	internal static MethodInfo Find(Type type, string name, object value) {
		string key = type.FullName + ":" + name + ":" + (value == null ? "" : value.GetType().FullName);
		MethodInfo found;
		if (s_methods.TryGetValue(key, out found)) return found;
		for (Type t = type; t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				if (m.Name != name || m.IsGenericMethodDefinition) continue;
				ParameterInfo[] p = m.GetParameters();
				if (p.Length == 0 && found == null) found = m;
				if (p.Length == 1 && (value == null ? !p[0].ParameterType.IsValueType : p[0].ParameterType.IsInstanceOfType(value))) { found = m; break; }
			}
		s_methods[key] = found;
		return found;
	}

	public Coroutine StartCoroutine(IEnumerator routine) {
		if (m_go == null || !m_go.activeInHierarchy) {
			Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
			return null;
		}
		Coroutine c = new Coroutine(this, routine);
		m_coroutines.Add(c);
		Engine.s_coroutines.Add(c);
		c.Step();
		return c;
	}
	public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
	public Coroutine StartCoroutine(string methodName, object value) {
		MethodInfo m = Find(GetType(), methodName, value);
		if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
		IEnumerator e = (IEnumerator)Engine.Invoke(this, m, m.GetParameters().Length == 1 ? new object[] { value } : null);
		if (e == null) return null;
		Coroutine c = StartCoroutine(e);
		if (c != null) c.m_method = methodName;
		return c;
	}
	public void StopCoroutine(string methodName) { foreach (Coroutine c in m_coroutines.ToArray()) if (c.m_method == methodName) c.Stop(); }
	public void StopAllCoroutines() { foreach (Coroutine c in m_coroutines.ToArray()) c.Stop(); }
}

public class YieldInstruction { }

public sealed class WaitForSeconds : YieldInstruction {
	internal float m_seconds;
	public WaitForSeconds(float seconds) { m_seconds = seconds; }
}

/// <summary>
/// Only isDone here, set by Engine when the level load finishes; Unity's AsyncOperation also
/// reports progress and scene activation.
/// </summary>
public class AsyncOperation : YieldInstruction {
	internal bool m_done;
	public bool isDone { get { return m_done; } }
}

public sealed class Coroutine : YieldInstruction {
	internal MonoBehaviour m_owner;
	internal Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
	internal string m_method;
	internal bool m_done;
	internal int m_frame = -1;
	Coroutine m_waiter;
	object m_wait;
	float m_until;

	internal Coroutine(MonoBehaviour owner, IEnumerator routine) { m_owner = owner; m_stack.Push(routine); }

	internal void Stop() { m_done = true; m_owner.m_coroutines.Remove(this); }

	// Runs the routine until its next wait (at most one step a frame; every yield waits at least one frame).
	internal void Step() {
		m_frame = Time.frameCount;
		while (!m_done) {
			if (m_wait is WaitForSeconds && Time.time < m_until) return;
			if (m_wait is Coroutine && !((Coroutine)m_wait).m_done) return;
			if (m_wait is WWW && !((WWW)m_wait).isDone) return;
			if (m_wait is AsyncOperation && !((AsyncOperation)m_wait).isDone) return;
			m_wait = null;
			IEnumerator top = m_stack.Peek();
			bool more;
			try { more = top.MoveNext(); }
			catch (Exception e) { Engine.LogException(e); Stop(); return; }
			if (m_done) return;
			if (!more) {
				m_stack.Pop();
				if (m_stack.Count > 0) continue;
				Stop();
				if (m_waiter != null && !m_waiter.m_done) m_waiter.Step(); // the waiting routine resumes at once, as in Unity
				return;
			}
			object y = top.Current;
			if (y is IEnumerator) { m_stack.Push((IEnumerator)y); continue; }
			if (y is WaitForSeconds) m_until = Time.time + ((WaitForSeconds)y).m_seconds;
			if (y is Coroutine) ((Coroutine)y).m_waiter = this;
			m_wait = y;
			return;
		}
	}
}
}
