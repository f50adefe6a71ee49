/*
 * Exposes one ServiceContainer shared process-wide through a static field.
 */
using System.ComponentModel.Design;

namespace FMSConfig
{
    public class Container
    {
        public Container()
        {
        }
        public static readonly ServiceContainer Services = new ServiceContainer();
    }
}
