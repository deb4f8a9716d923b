/*
 * Drives the cash drawer service object as a host would, and each test gets it from
 * Program.Create. The first test needs DRAWER_PORT to name a live device's port. Unmatched paths,
 * the empty one included, must open disabled without throwing, and the unsupported members must
 * throw NotSupportedException.
 */
using System;
using Microsoft.PointOfService.BaseServiceObjects;
using Xunit;

// Runs against the device stand-in that the README's test command starts (stubs/drawer.py).
public class CashDrawerUSBTests
{
    [Fact]
    public void TheHostOpensItAsksOpensTheDrawerAndClosesIt()
    {
        CashDrawerBase drawer = Program.Create();
        drawer.DevicePath = Environment.GetEnvironmentVariable("DRAWER_PORT");
        drawer.Open();
        Assert.True(drawer.DeviceEnabled);
        Assert.False(drawer.DrawerOpened);
        drawer.OpenDrawer();
        Assert.True(drawer.DrawerOpened);
        Assert.True(drawer.Properties.DrawerOpened);
        drawer.Close();
        Assert.False(drawer.DrawerOpened);
    }

    [Theory]
    [InlineData("/dev/ttyUSB-none")]
    [InlineData("")]
    public void APathThatNoPortMatchesLeavesItClosedWithNoError(string path)
    {
        CashDrawerBase drawer = Program.Create();
        drawer.DevicePath = path;
        drawer.Open();
        Assert.False(drawer.DeviceEnabled);
        Assert.False(drawer.DrawerOpened);
    }

    [Fact]
    public void HealthChecksAndDirectIOAreNotSupported()
    {
        CashDrawerBase drawer = Program.Create();
        // default is HealthCheckLevel value 0, which names no member because the enum declares
        // none.
        Assert.Throws<NotSupportedException>(() => drawer.CheckHealth(default));
        Assert.Throws<NotSupportedException>(() => drawer.DirectIO(0, 0, null));
        // The getter runs inside the lambda, so Assert.Throws catches its exception.
        Assert.Throws<NotSupportedException>(() => drawer.CheckHealthText);
    }
}
