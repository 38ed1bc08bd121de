// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent with persistent (inspector) and runtime listeners.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>
    /// Holds persistent listeners (copied by Instantiate) and runtime listeners (AddListener).
    /// </summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        private sealed class PersistentCall
        {
            public Object Target;
            public string MethodName;
            public object Argument;
            public Delegate Call;
        }

        private readonly List<PersistentCall> _persistent = new List<PersistentCall>();
        private readonly List<Delegate> _runtime = new List<Delegate>();

        /// <summary>
        /// Inspector-style wiring: calls target.methodName (public or not) with no parameter, or with one
        /// parameter getting <paramref name="argument"/> if given, else the event's first argument.
        /// </summary>
        public void AddPersistentListener(Object target, string methodName, object argument = null)
        {
            // Unity's runtime UnityEventBase has no such method; in Unity, persistent listeners
            // come from the inspector or the editor-only UnityEventTools.
            _persistent.Add(new PersistentCall { Target = target, MethodName = methodName, Argument = argument });
        }

        protected void AddPersistentDelegate(Delegate call)
        {
            _persistent.Add(new PersistentCall { Call = call });
        }

        protected void AddRuntime(Delegate call)
        {
            _runtime.Add(call);
        }

        protected void RemoveRuntime(Delegate call)
        {
            _runtime.RemoveAll(d => d.Equals(call));
        }

        /// <summary>Removes the runtime listeners; persistent ones stay.</summary>
        public void RemoveAllListeners()
        {
            _runtime.Clear();
        }

        /// <summary>Persistent listeners first, then runtime ones, over a snapshot of both lists.</summary>
        protected void Dispatch(object[] args, Action<Delegate> call)
        {
            if (_persistent.Count == 0 && _runtime.Count == 0)
            {
                return;
            }

            foreach (PersistentCall p in _persistent.ToArray())
            {
                if (p.Call != null)
                {
                    if (!(p.Call.Target is Object o) || o != null)
                    {
                        call(p.Call);
                    }
                }
                else if (p.Target != null)
                {
                    InvokeReflected(p, args);
                }
            }

            foreach (Delegate d in _runtime.ToArray())
            {
                call(d);
            }
        }

        private static void InvokeReflected(PersistentCall p, object[] args)
        {
            object value = p.Argument ?? (args.Length > 0 ? args[0] : null);
            bool hasValue = p.Argument != null || args.Length > 0;
            MethodInfo noArg = null;
            MethodInfo oneArg = null;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = p.Target.GetType(); t != null && (noArg == null || oneArg == null); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    if (m.Name != p.MethodName)
                    {
                        continue;
                    }

                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0 && noArg == null)
                    {
                        noArg = m;
                    }
                    else if (ps.Length == 1 && oneArg == null && hasValue && Accepts(ps[0].ParameterType, value))
                    {
                        oneArg = m;
                    }
                }
            }

            if (oneArg != null)
            {
                Type pt = oneArg.GetParameters()[0].ParameterType;
                if (value != null && !pt.IsInstanceOfType(value))
                {
                    value = pt.IsEnum ? Enum.ToObject(pt, value) : Convert.ChangeType(value, pt);
                }

                oneArg.Invoke(p.Target, BindingFlags.DoNotWrapExceptions, null, new[] { value }, null);
            }
            else if (noArg != null)
            {
                noArg.Invoke(p.Target, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            else
            {
                // When no method fits, this stub throws MissingMethodException; Unity instead
                // skips a persistent call whose method it cannot resolve.
                throw new MissingMethodException(p.Target.GetType().Name, p.MethodName);
            }
        }

        private static bool Accepts(Type type, object value)
        {
            if (value == null)
            {
                return !type.IsValueType;
            }

            return type.IsInstanceOfType(value) || (value is IConvertible && (type.IsPrimitive || type.IsEnum || type == typeof(string)));
        }

        /// <summary>
        /// For Instantiate: same runtime type with the persistent listeners, Object targets passed through remap.
        /// </summary>
        internal UnityEventBase CloneForInstantiate(Func<object, object> remap)
        {
            var clone = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (PersistentCall p in _persistent)
            {
                var copy = new PersistentCall { MethodName = p.MethodName, Argument = p.Argument, Call = p.Call };
                if (p.Target != null)
                {
                    copy.Target = (Object)remap(p.Target);
                }

                if (p.Argument is Object arg)
                {
                    copy.Argument = remap(arg);
                }

                if (p.Call != null && p.Call.Target is Object owner)
                {
                    copy.Call = Delegate.CreateDelegate(p.Call.GetType(), remap(owner), p.Call.Method);
                }

                clone._persistent.Add(copy);
            }

            return clone;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddRuntime(call);
        public void RemoveListener(UnityAction call) => RemoveRuntime(call);
        public void AddPersistentListener(UnityAction call) => AddPersistentDelegate(call);

        public void Invoke()
        {
            Dispatch(Array.Empty<object>(), d => ((UnityAction)d)());
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddRuntime(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveRuntime(call);
        public void AddPersistentListener(UnityAction<T0> call) => AddPersistentDelegate(call);

        public void Invoke(T0 arg0)
        {
            Dispatch(new object[] { arg0 }, d => ((UnityAction<T0>)d)(arg0));
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => AddRuntime(call);
        public void RemoveListener(UnityAction<T0, T1> call) => RemoveRuntime(call);

        public void Invoke(T0 arg0, T1 arg1)
        {
            Dispatch(new object[] { arg0, arg1 }, d => ((UnityAction<T0, T1>)d)(arg0, arg1));
        }
    }
}
