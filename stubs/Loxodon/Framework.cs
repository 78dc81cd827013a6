// Stand-in for the Loxodon Framework (namespaces Loxodon.Framework.Contexts, .Services, .Asynchronous): the
// application context with its service container, and the progress results that the bundle loader hands back.
using System;
using System.Collections.Generic;
using Loxodon.Framework.Services;
using UnityEngine;

namespace Loxodon.Framework.Services
{
    public interface IServiceContainer
    {
        void Register<T>(T target);

        void Unregister<T>();
    }

    /// <summary>
    /// This stub container only stores and removes services and offers no lookup, unlike Loxodon's
    /// container, which can also resolve registered services by type.
    /// </summary>
    internal sealed class ServiceContainer : IServiceContainer
    {
        private readonly Dictionary<Type, object> m_Services = new Dictionary<Type, object>();

        public void Register<T>(T target)
        {
            m_Services[typeof(T)] = target;
        }

        public void Unregister<T>()
        {
            m_Services.Remove(typeof(T));
        }
    }
}

namespace Loxodon.Framework.Contexts
{
    public class Context
    {
        private static ApplicationContext s_ApplicationContext;

        public static ApplicationContext GetApplicationContext()
        {
            if (s_ApplicationContext == null)
            {
                s_ApplicationContext = new ApplicationContext();
            }
            return s_ApplicationContext;
        }
    }

    public class ApplicationContext : Context
    {
        private readonly IServiceContainer m_Container = new ServiceContainer();

        public IServiceContainer GetContainer()
        {
            return m_Container;
        }
    }
}

namespace Loxodon.Framework.Asynchronous
{
    public interface IProgressCallbackable<TProgress, TResult>
    {
        void OnCallback(Action<IProgressResult<TProgress, TResult>> callback);

        void OnProgressCallback(Action<TProgress> callback);
    }

    public interface IProgressResult<TProgress, TResult>
    {
        Exception Exception { get; }

        TResult Result { get; }

        /// <summary>An object to yield in a coroutine: it waits until the result is done.</summary>
        object WaitForDone();

        IProgressCallbackable<TProgress, TResult> Callbackable();
    }

    /// <summary>A result set once; callbacks added after that run at once.</summary>
    public class ProgressResult<TProgress, TResult> : IProgressResult<TProgress, TResult>, IProgressCallbackable<TProgress, TResult>
    {
        private Action<IProgressResult<TProgress, TResult>> m_Callbacks;
        private Action<TProgress> m_ProgressCallbacks;

        public bool IsDone { get; private set; }

        public Exception Exception { get; private set; }

        public TResult Result { get; private set; }

        public TProgress Progress { get; private set; }

        public object WaitForDone()
        {
            return new WaitUntil(() => IsDone);
        }

        public IProgressCallbackable<TProgress, TResult> Callbackable()
        {
            return this;
        }

        public void OnCallback(Action<IProgressResult<TProgress, TResult>> callback)
        {
            if (IsDone)
            {
                callback(this);
                return;
            }
            m_Callbacks += callback;
        }

        public void OnProgressCallback(Action<TProgress> callback)
        {
            if (IsDone)
            {
                callback(Progress);
                return;
            }
            m_ProgressCallbacks += callback;
        }

        public void UpdateProgress(TProgress progress)
        {
            Progress = progress;
            if (m_ProgressCallbacks != null)
            {
                m_ProgressCallbacks(progress);
            }
        }

        public void SetResult(TResult result)
        {
            Finish(result, null);
        }

        public void SetException(Exception exception)
        {
            Finish(default(TResult), exception);
        }

        private void Finish(TResult result, Exception exception)
        {
            if (IsDone)
            {
                return;
            }
            Result = result;
            Exception = exception;
            IsDone = true;
            Action<IProgressResult<TProgress, TResult>> callbacks = m_Callbacks;
            m_Callbacks = null;
            m_ProgressCallbacks = null;
            if (callbacks != null)
            {
                callbacks(this);
            }
        }
    }
}
