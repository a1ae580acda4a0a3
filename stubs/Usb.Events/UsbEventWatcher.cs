// Stand-in for the Usb.Events package (USB hardware, not rebuilt): the watcher has the events the
// program subscribes to and raises none of them by itself, since no device is watched here.
using System;

namespace Usb.Events
{
    public class UsbDevice
    {
        public string SerialNumber { get; set; }
    }

    public interface IUsbEventWatcher
    {
        event EventHandler<UsbDevice> UsbDeviceAdded;
        event EventHandler<string> UsbDriveMounted;
        event EventHandler<string> UsbDriveEjected;
    }

    public class UsbEventWatcher : IUsbEventWatcher
    {
#pragma warning disable CS0067 // raised by no device in this stand-in
        public event EventHandler<UsbDevice> UsbDeviceAdded;
        public event EventHandler<string> UsbDriveMounted;
        public event EventHandler<string> UsbDriveEjected;
#pragma warning restore CS0067

        public UsbEventWatcher(bool start, bool reportPresentDevices)
        {
        }
    }
}
