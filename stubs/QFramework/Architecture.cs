// Stand-in for QFramework (architecture core): plain working version, written from the game's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace QFramework
{
    /// <summary>
    /// Unlike QFramework's IArchitecture, which also sends and registers events through its own
    /// TypeEventSystem, this one has no event members, so ICanSendEvent and ICanRegisterEvent give
    /// access to nothing here.
    /// </summary>
    public interface IArchitecture
    {
        T GetSystem<T>() where T : class, ISystem;
        T GetModel<T>() where T : class, IModel;
        T GetUtility<T>() where T : class, IUtility;
        void SendCommand<T>(T command) where T : ICommand;
        TResult SendCommand<TResult>(ICommand<TResult> command);
        TResult SendQuery<TResult>(IQuery<TResult> query);
    }

    public abstract class Architecture<T> : IArchitecture where T : Architecture<T>, new()
    {
        private static T mArchitecture;
        private bool mInited;
        private readonly Dictionary<Type, object> mContainer = new Dictionary<Type, object>();
        private readonly List<object> mOrder = new List<object>();

        public static IArchitecture Interface
        {
            get
            {
                if (mArchitecture == null)
                {
                    mArchitecture = new T();
                    mArchitecture.Init();
                    foreach (var model in mArchitecture.mOrder.OfType<IModel>().ToList()) model.Init();
                    foreach (var system in mArchitecture.mOrder.OfType<ISystem>().ToList()) system.Init();
                    mArchitecture.mInited = true;
                }
                return mArchitecture;
            }
        }

        /// <summary>Tests: drop the instance; the next Interface access builds and initialises a fresh one.</summary>
        public static void ResetArchitecture() => mArchitecture = null;

        protected abstract void Init();

        private void Register<TItem>(TItem item, Action init)
        {
            mContainer[typeof(TItem)] = item;
            mOrder.Add(item);
            if (mInited) init?.Invoke();
        }

        public void RegisterSystem<TSystem>(TSystem system) where TSystem : ISystem
        {
            system.SetArchitecture(this);
            Register(system, system.Init);
        }

        public void RegisterModel<TModel>(TModel model) where TModel : IModel
        {
            model.SetArchitecture(this);
            Register(model, model.Init);
        }

        public void RegisterUtility<TUtility>(TUtility utility) where TUtility : IUtility => Register(utility, null);

        private TItem Get<TItem>() where TItem : class => mContainer.TryGetValue(typeof(TItem), out var item) ? item as TItem : null;
        public TSystem GetSystem<TSystem>() where TSystem : class, ISystem => Get<TSystem>();
        public TModel GetModel<TModel>() where TModel : class, IModel => Get<TModel>();
        public TUtility GetUtility<TUtility>() where TUtility : class, IUtility => Get<TUtility>();

        public void SendCommand<TCommand>(TCommand command) where TCommand : ICommand
        {
            command.SetArchitecture(this);
            command.Execute();
        }

        public TResult SendCommand<TResult>(ICommand<TResult> command)
        {
            command.SetArchitecture(this);
            return command.Execute();
        }

        public TResult SendQuery<TResult>(IQuery<TResult> query)
        {
            query.SetArchitecture(this);
            return query.Do();
        }
    }

    /// <summary>Finds the game's single Architecture&lt;T&gt; subclass (for ViewController and UIPanel).</summary>
    internal static class ArchitectureLocator
    {
        private static PropertyInfo mInterface;

        public static IArchitecture Get()
        {
            if (mInterface == null)
            {
                var type = AppDomain.CurrentDomain.GetAssemblies()
                    .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                    .First(t => !t.IsAbstract && t.BaseType is { IsGenericType: true } b && b.GetGenericTypeDefinition() == typeof(Architecture<>));
                mInterface = type.BaseType.GetProperty("Interface", BindingFlags.Public | BindingFlags.Static);
            }
            return (IArchitecture)mInterface.GetValue(null);
        }
    }

    // Rules: what each kind of object may reach.
    public interface IBelongToArchitecture { IArchitecture GetArchitecture(); }
    public interface ICanSetArchitecture { void SetArchitecture(IArchitecture architecture); }
    public interface ICanGetModel : IBelongToArchitecture { }
    public interface ICanGetSystem : IBelongToArchitecture { }
    public interface ICanGetUtility : IBelongToArchitecture { }
    public interface ICanSendCommand : IBelongToArchitecture { }
    public interface ICanSendQuery : IBelongToArchitecture { }
    public interface ICanSendEvent : IBelongToArchitecture { }
    public interface ICanRegisterEvent : IBelongToArchitecture { }
    public interface ICanInit { void Init(); }

    public interface IController : ICanGetModel, ICanGetSystem, ICanGetUtility, ICanSendCommand, ICanSendQuery, ICanRegisterEvent { }
    public interface ISystem : ICanSetArchitecture, ICanGetModel, ICanGetSystem, ICanGetUtility, ICanSendCommand, ICanSendQuery, ICanSendEvent, ICanRegisterEvent, ICanInit { }
    public interface IModel : ICanSetArchitecture, ICanGetUtility, ICanSendEvent, ICanInit { }
    public interface IUtility { }
    public interface ICommand : ICanSetArchitecture, ICanGetModel, ICanGetSystem, ICanGetUtility, ICanSendCommand, ICanSendQuery, ICanSendEvent { void Execute(); }
    public interface ICommand<TResult> : ICanSetArchitecture, ICanGetModel, ICanGetSystem, ICanGetUtility, ICanSendCommand, ICanSendQuery, ICanSendEvent { TResult Execute(); }
    public interface IQuery<TResult> : ICanSetArchitecture, ICanGetModel, ICanGetSystem, ICanSendQuery { TResult Do(); }

    public abstract class AbstractSystem : ISystem
    {
        private IArchitecture mArchitecture;
        public IArchitecture GetArchitecture() => mArchitecture;
        public void SetArchitecture(IArchitecture architecture) => mArchitecture = architecture;
        void ICanInit.Init() => OnInit();
        protected abstract void OnInit();
    }

    public abstract class AbstractModel : IModel
    {
        private IArchitecture mArchitecture;
        public IArchitecture GetArchitecture() => mArchitecture;
        public void SetArchitecture(IArchitecture architecture) => mArchitecture = architecture;
        void ICanInit.Init() => OnInit();
        protected abstract void OnInit();
    }

    public abstract class AbstractCommand : ICommand
    {
        private IArchitecture mArchitecture;
        public IArchitecture GetArchitecture() => mArchitecture;
        public void SetArchitecture(IArchitecture architecture) => mArchitecture = architecture;
        void ICommand.Execute() => OnExecute();
        protected abstract void OnExecute();
        protected void SendCommand<T>(T command) where T : ICommand => mArchitecture.SendCommand(command);
        protected TResult SendCommand<TResult>(ICommand<TResult> command) => mArchitecture.SendCommand(command);
    }

    public abstract class AbstractCommand<TResult> : ICommand<TResult>
    {
        private IArchitecture mArchitecture;
        public IArchitecture GetArchitecture() => mArchitecture;
        public void SetArchitecture(IArchitecture architecture) => mArchitecture = architecture;
        TResult ICommand<TResult>.Execute() => OnExecute();
        protected abstract TResult OnExecute();
    }

    public abstract class AbstractQuery<TResult> : IQuery<TResult>
    {
        private IArchitecture mArchitecture;
        public IArchitecture GetArchitecture() => mArchitecture;
        public void SetArchitecture(IArchitecture architecture) => mArchitecture = architecture;
        public TResult Do() => OnDo();
        protected abstract TResult OnDo();
    }

    public static class ArchitectureRuleExtensions
    {
        public static T GetModel<T>(this ICanGetModel self) where T : class, IModel => self.GetArchitecture().GetModel<T>();
        public static T GetSystem<T>(this ICanGetSystem self) where T : class, ISystem => self.GetArchitecture().GetSystem<T>();
        public static T GetUtility<T>(this ICanGetUtility self) where T : class, IUtility => self.GetArchitecture().GetUtility<T>();
        public static void SendCommand<T>(this ICanSendCommand self) where T : ICommand, new() => self.GetArchitecture().SendCommand(new T());
        public static void SendCommand<T>(this ICanSendCommand self, T command) where T : ICommand => self.GetArchitecture().SendCommand(command);
        public static TResult SendCommand<TResult>(this ICanSendCommand self, ICommand<TResult> command) => self.GetArchitecture().SendCommand(command);
        public static TResult SendQuery<TResult>(this ICanSendQuery self, IQuery<TResult> query) => self.GetArchitecture().SendQuery(query);
    }

    public interface IUnRegister { void UnRegister(); }

    public class CustomUnRegister : IUnRegister
    {
        private Action mOnUnRegister;
        public CustomUnRegister(Action onUnRegister) => mOnUnRegister = onUnRegister;
        public void UnRegister()
        {
            mOnUnRegister?.Invoke();
            mOnUnRegister = null;
        }
    }

    /// <summary>Events keyed by their static type; a throwing handler throws to the sender.</summary>
    public class TypeEventSystem
    {
        public static readonly TypeEventSystem Global = new TypeEventSystem();
        private readonly Dictionary<Type, Delegate> mEvents = new Dictionary<Type, Delegate>();

        public void Send<T>() where T : new() => Send(new T());
        public void Send<T>(T e) => (mEvents.GetValueOrDefault(typeof(T)) as Action<T>)?.Invoke(e);

        public IUnRegister Register<T>(Action<T> onEvent)
        {
            mEvents[typeof(T)] = Delegate.Combine(mEvents.GetValueOrDefault(typeof(T)), onEvent);
            return new CustomUnRegister(() => UnRegister(onEvent));
        }

        public void UnRegister<T>(Action<T> onEvent)
        {
            if (mEvents.TryGetValue(typeof(T), out var d)) mEvents[typeof(T)] = Delegate.Remove(d, onEvent);
        }

        /// <summary>Tests: drop every registration.</summary>
        public void Clear() => mEvents.Clear();
    }

    /// <summary>A parameterless event (ActionKit.OnUpdate).</summary>
    public class EasyEvent
    {
        private Action mOnEvent;
        public IUnRegister Register(Action onEvent)
        {
            mOnEvent += onEvent;
            return new CustomUnRegister(() => mOnEvent -= onEvent);
        }
        public void Trigger() => mOnEvent?.Invoke();
        internal void Clear() => mOnEvent = null;
    }

    public class BindableProperty<T>
    {
        private T mValue;
        private Action<T> mOnValueChanged;
        public BindableProperty(T defaultValue = default) => mValue = defaultValue;

        public T Value
        {
            get => mValue;
            set
            {
                if (EqualityComparer<T>.Default.Equals(value, mValue)) return;
                mValue = value;
                mOnValueChanged?.Invoke(value);
            }
        }

        public IUnRegister Register(Action<T> onValueChanged)
        {
            mOnValueChanged += onValueChanged;
            return new CustomUnRegister(() => mOnValueChanged -= onValueChanged);
        }

        public override string ToString() => mValue?.ToString();
    }
}
