/*
 * Opens a named XNA storage container by polling: the constructor shows the device selector, then
 * loops on GetDevice, which first finishes selection and then finishes opening the container and
 * sets DeviceConnected.
 */
using Microsoft.Xna.Framework.Storage;
using System;
namespace CydeTia.Gameplay.Managers
{
    public class StorageWrapper
    {
        public string Name;
        public StorageContainer Container;
        public StorageDevice Device;
        public bool DeviceConnected;
        /// <summary>
        /// Static, so every instance shares this pending selector or open-container operation.
        /// </summary>
        public static IAsyncResult Result;
        public StorageWrapper(string name) { Name = name; 
        Result = StorageDevice.BeginShowSelector(null, null);
        // Busy-waits, blocking the caller until both stages finish.
        while (!DeviceConnected)
        {
            GetDevice();
        } }
        private void GetDevice()
        {
            if (Device == null)
            {
                if (Result.IsCompleted)
                {
                    var device = StorageDevice.EndShowSelector(Result);
                    if (device != null)
                    {
                        if (device.IsConnected)
                        {
                            Device = device;
                            Result = Device.BeginOpenContainer(Name, null, null);
                        }
                    }
                    if (Device == null)
                    {
                        // Selection gave no connected device, so the selector is shown again.
                        Result = StorageDevice.BeginShowSelector(null, null);
                    }
                }
            }
            else
            {
                // Second stage: Result now tracks BeginOpenContainer.
                if (Container == null && Result.IsCompleted)
                {
                    Container = Device.EndOpenContainer(Result);
                    DeviceConnected = true;
                }
            }
        }
    }
}
