// Stand-in for MVVM Light's GalaSoft.MvvmLight.Ioc.SimpleIoc: a container that hands out one shared instance per registered type,
// building it with its public constructor that takes the most parameters, each resolved from the container.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace GalaSoft.MvvmLight.Ioc
{
    /// <summary>
    /// A container of singletons.
    /// </summary>
    public class SimpleIoc
    {
        private readonly Dictionary<Type, Func<object>> factories = new Dictionary<Type, Func<object>>();

        private readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

        private readonly object sync = new object();

        /// <summary>
        /// Gets the application's container.
        /// </summary>
        public static SimpleIoc Default { get; } = new SimpleIoc();

        /// <summary>
        /// Registers TClass as the implementation handed out for TInterface.
        /// </summary>
        public void Register<TInterface, TClass>()
            where TInterface : class
            where TClass : class, TInterface
        {
            this.Add(typeof(TInterface), () => this.Create(typeof(TClass)));
        }

        /// <summary>
        /// Registers TClass, handed out for itself.
        /// </summary>
        public void Register<TClass>()
            where TClass : class
        {
            this.Add(typeof(TClass), () => this.Create(typeof(TClass)));
        }

        /// <summary>
        /// Registers the factory that makes the instance of TClass.
        /// </summary>
        public void Register<TClass>(Func<TClass> factory)
            where TClass : class
        {
            this.Add(typeof(TClass), factory);
        }

        /// <summary>
        /// Tells whether T is registered.
        /// </summary>
        public bool IsRegistered<T>()
        {
            lock (this.sync)
            {
                return this.factories.ContainsKey(typeof(T));
            }
        }

        /// <summary>
        /// Gets the shared instance registered for T, made on first request.
        /// </summary>
        public T GetInstance<T>()
        {
            return (T)this.Resolve(typeof(T));
        }

        private void Add(Type type, Func<object> factory)
        {
            lock (this.sync)
            {
                if (this.factories.ContainsKey(type))
                {
                    throw new InvalidOperationException(type.FullName + " is already registered.");
                }

                this.factories.Add(type, factory);
            }
        }

        private object Resolve(Type type)
        {
            lock (this.sync)
            {
                object instance;
                if (!this.instances.TryGetValue(type, out instance))
                {
                    Func<object> factory;
                    if (!this.factories.TryGetValue(type, out factory))
                    {
                        throw new InvalidOperationException(type.FullName + " is not registered.");
                    }

                    instance = factory();
                    this.instances.Add(type, instance);
                }

                return instance;
            }
        }

        private object Create(Type type)
        {
            ConstructorInfo constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            object[] arguments = constructor.GetParameters().Select(p => this.Resolve(p.ParameterType)).ToArray();
            return constructor.Invoke(arguments);
        }
    }
}
