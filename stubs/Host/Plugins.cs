// Stand-in for the host's SDK: the plug-in attribute and the service registry that the host hands to a plug-in.
namespace Finkit.ManicTime.Shared.Plugins
{
    [AttributeUsage(AttributeTargets.Class)]
    public class PluginAttribute : Attribute
    {
    }

    public interface IServiceRegistry
    {
        void RegisterInstance<T>(T instance);
    }

    public class ServiceRegistry : IServiceRegistry
    {
        private readonly List<(Type Type, object? Instance)> _instances = new();

        public void RegisterInstance<T>(T instance) => _instances.Add((typeof(T), instance));

        public IEnumerable<T> GetAll<T>() => _instances.Where(i => i.Type == typeof(T)).Select(i => (T)i.Instance!);
    }
}
