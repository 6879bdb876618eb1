using System;
using Unity;

namespace Ralrolio.Core.Infraestructure.CrossCutting.Unity
{
    /// <summary>
    /// The application's Unity container. The host registers the product's services at start;
    /// the services resolve what they use through it.
    /// </summary>
    public static class ContainerBootstrapper
    {
        private static IUnityContainer container = new UnityContainer();

        public static void Configure(Action<IUnityContainer> registrations)
        {
            var nuevo = new UnityContainer();
            registrations(nuevo);
            container = nuevo;
        }

        public static T Resolve<T>()
        {
            return container.Resolve<T>();
        }
    }
}
