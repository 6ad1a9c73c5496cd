using System.Collections.Generic;
using System.Linq;
using Otamangle.Interfaces;
using Otamangle.Devices;

namespace Otamangle.Model
{
    /// <summary>
    /// Device helper class.
    /// </summary>
    public class Device
    {
        /// <summary>
        /// Gets the supported output devices.
        /// </summary>
        public static IDevice[] GetDevices()
        {
            // A new set of device instances is built on every call; the array order follows the
            // Add calls.
            List<IDevice> devices = new List<IDevice>();

            devices.Add(new Kindle2());
            devices.Add(new Kindle());
            devices.Add(new KindleDX());

            return devices.ToArray();
        }
    }
}
