// The example host: does the part of a POS host that loads the Lorlenia cash drawer and drives it.
// Usage: mono Example.exe DEVICE_PATH
using System;
using System.Linq;
using System.Reflection;
using Microsoft.PointOfService;
using Microsoft.PointOfService.BaseServiceObjects;

public static class Program
{
    // Finds the service object by its registered device type and name, as a host does.
    public static CashDrawerBase Create()
    {
        Type type = Assembly.Load("Lorlenia").GetTypes().Single(t => t.GetCustomAttributes<ServiceObjectAttribute>()
            .Any(a => a.DeviceType == DeviceType.CashDrawer && a.Name == "Lorlenia_CashDrawerUSB"));
        return (CashDrawerBase)Activator.CreateInstance(type);
    }

    public static int Main(string[] args)
    {
        CashDrawerBase drawer = Create();
        drawer.DevicePath = args[0];
        drawer.Open();
        Console.WriteLine(drawer.Properties.DeviceDescription);
        if (!drawer.DeviceEnabled)
        {
            Console.WriteLine("No serial port matches " + args[0]);
            return 1;
        }
        Console.WriteLine("DrawerOpened: " + drawer.DrawerOpened);
        drawer.OpenDrawer();
        Console.WriteLine("DrawerOpened: " + drawer.DrawerOpened);
        drawer.Close();
        return 0;
    }
}
