// Stand-in for POS for .NET (Microsoft.PointOfService), the host program that loads service objects.
// No package registry serves it: this holds only the members that the Lorlenia service object and
// the example host call, so that they build and run here.
using System;

namespace Microsoft.PointOfService
{
    public enum DeviceType
    {
        CashDrawer
    }

    public enum HealthCheckLevel
    {
    }

    public class DirectIOData
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceObjectAttribute : Attribute
    {
        public ServiceObjectAttribute(DeviceType deviceType, string name, string description, int major, int minor)
        {
            DeviceType = deviceType;
            Name = name;
        }

        public DeviceType DeviceType { get; }

        public string Name { get; }
    }
}

namespace Microsoft.PointOfService.BaseServiceObjects
{
    public class CashDrawerProperties
    {
        public Version ServiceObjectVersion { get; set; }

        public string DeviceDescription { get; set; }

        public bool CapStatus { get; set; }

        public bool DrawerOpened { get; set; }
    }

    public abstract class CashDrawerBase
    {
        public CashDrawerProperties Properties { get; } = new CashDrawerProperties();

        // Set by the host before Open, from its device configuration.
        public string DevicePath { get; set; } = "";

        public bool DeviceEnabled { get; set; }

        public abstract string CheckHealthText { get; }

        public abstract bool DrawerOpened { get; }

        public virtual void Open()
        {
        }

        public virtual void Close()
        {
        }

        public virtual void Release()
        {
        }

        public void OpenDrawer()
        {
            OpenDrawerImpl();
        }

        protected abstract void OpenDrawerImpl();

        public abstract string CheckHealth(HealthCheckLevel level);

        public abstract DirectIOData DirectIO(int command, int data, object obj);
    }
}
