/*
 * Wraps one BluetoothLEDevice so that callers can read, write and subscribe to GATT
 * characteristics, and can register a background task that fires when the device's connection
 * changes. Each GATT method checks the connection status first, then resolves the characteristic
 * through GetCharacteristic, which picks the first match and requires encryption on it. Failures
 * are logged and turned into false, null or a default value rather than thrown.
 * RegisterConnectionTask looks up existing registrations by TaskName, asks for background access,
 * then registers a task with a DeviceConnectionChangeTrigger, so a second registration for the
 * same address is skipped. Dispose only drops the reference to the device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.ApplicationModel.Background;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Storage.Streams;

namespace Nokia.DeviceHub.BackgroundBLEDevices
{
    class BLEDevice : IBLEDevice
    {
        /// <summary>
        /// Appended to the hex form of the numeric address to build TaskName.
        /// </summary>
        const string ConnectionTaskNameSuffix = "connection";
        /// <summary>
        /// The address text as passed in, with parentheses removed; only BluetoothAddress exposes
        /// it, while TaskName and the logs use the numeric address of Device.
        /// </summary>
        private string macAddress;

        public BLEDevice(BluetoothLEDevice device, string macAddress)
        {
            // Removes every "(" and ")", so "(AA:BB:CC)" becomes "AA:BB:CC"; a null macAddress
            // throws here.
            this.macAddress = macAddress.Replace("(", string.Empty).Replace(")", string.Empty);
            this.Device = device;
            Logger.Info("BLEDevice Ctor" + this.macAddress);
        }

        #region IDisposable

        public void Dispose()
        {
            this.Dispose(true);
            Logger.Info("Dispose");
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the managed path does work: it logs the address and clears Device. Every member
        /// that dereferences Device needs a live, undisposed instance.
        /// </summary>
        protected virtual void Dispose(bool dispose)
        {
            if (dispose)
            {
                if (this.Device != null)
                {
                    Logger.Info("Dispose device :" + this.Device.BluetoothAddress);
                }
                this.Device = null;
            }
        }

        #endregion

        public string BluetoothAddress
        {
            get { return macAddress; }
        }

        /// <summary>
        /// Only the Connected status counts; any other status gives false.
        /// </summary>
        public bool IsConnected
        {
            get { return this.Device.ConnectionStatus == BluetoothConnectionStatus.Connected; }
        }

        protected BluetoothLEDevice Device
        {
            get;
            private set;
        }

        protected ulong BluetoothAddressUlong
        {
            get
            {
                return this.Device.BluetoothAddress;
            }
        }

        protected string DeviceId
        {
            get
            {
                return this.Device.DeviceId;
            }
        }

        protected string TaskName
        {
            get
            {
                // The address is formatted as lower-case hex without padding, so address 0x1A2B3C
                // gives "1a2b3cconnection"; IsTaskRegistered and RegisterTask both depend on this
                // exact name.
                return string.Format("{0:x}{1}", this.BluetoothAddressUlong, ConnectionTaskNameSuffix);
            }
        }

        /// <summary>
        /// Turns on notifications by writing Notify to the characteristic's client configuration
        /// descriptor. It returns true only when that write reports Success. Only the Disconnected
        /// status stops it early; a missing characteristic, a failed write or an exception all give
        /// false.
        /// </summary>
        public async Task<bool> EnableNotifyAsync(Guid serviceId, Guid characteristic)
        {
            if (this.Device.ConnectionStatus == BluetoothConnectionStatus.Disconnected)
            {
                Logger.Info("EnableNotifyAsync:" + this.Device.BluetoothAddress.ToString() +
                            this.Device.ConnectionStatus.ToString());
                return false;
            }
            try
            {
                GattCharacteristic charasteristic = GetCharacteristic(serviceId, characteristic);

                if (charasteristic != null)
                {
                    // After this descriptor is written, the device pushes value changes instead of
                    // waiting to be read.
                    GattCommunicationStatus status = await charasteristic.WriteClientCharacteristicConfigurationDescriptorAsync(
                        GattClientCharacteristicConfigurationDescriptorValue.Notify);

                    if (status == GattCommunicationStatus.Success)
                    {
                        Logger.Info("EnableNotifyAsync: Success to write client configuration descriptor for " + characteristic);
                        return true;
                    }
                    Logger.Error("EnableNotifyAsync: failed to write client configuration descriptor for " + characteristic);
                }
                else
                {
                    Logger.Info("EnableNotifyAsync: couldn't get the characteristic " + characteristic);
                }
            }
            catch (Exception e)
            {
                Logger.Error("EnableNotifyAsync: threw an exception " + e.Message);
            }
            return false;
        }

        /// <summary>
        /// Returns the raw value of the characteristic, or null when the device is disconnected,
        /// the characteristic is not found, the read status is not Success, or the read throws;
        /// callers must check for null.
        /// </summary>
        public async Task<byte[]> ReadBytesAsync(Guid serviceId, Guid characteristic)
        {
            if (this.Device.ConnectionStatus == BluetoothConnectionStatus.Disconnected)
            {
                Logger.Info("ReadBytesAsync:" + this.Device.BluetoothAddress.ToString() +
                            this.Device.ConnectionStatus.ToString());
                return null;
            }
            GattCharacteristic charasteristic = GetCharacteristic(serviceId, characteristic);
            if (charasteristic != null)
            {
                try
                {
                    GattReadResult result = await charasteristic.ReadValueAsync();
                    if (result.Status == GattCommunicationStatus.Success)
                    {
                        // The array is sized to the buffer length, so a zero-length value gives an
                        // empty array rather than null.
                        var data = new byte[result.Value.Length];
                        DataReader.FromBuffer(result.Value).ReadBytes(data);
                        return data;
                    }
                }
                catch (Exception e)
                {
                    Logger.Error("ReadBytesAsync: threw an exception: " + e.Message);
                }
            }
            return null;
        }

        /// <summary>
        /// Wraps one byte in a buffer and sends it with WriteWithoutResponse, so the peripheral
        /// sends no acknowledgement of the value. Returns true only when the local status is
        /// Success.
        /// </summary>
        public async Task<bool> WriteByteAsync(byte val, Guid service, Guid characteristic)
        {
            if (this.Device.ConnectionStatus == BluetoothConnectionStatus.Disconnected)
            {
                Logger.Info("WriteByteAsync:" + this.Device.BluetoothAddress.ToString() +
                            this.Device.ConnectionStatus.ToString());
                return false;
            }
            try
            {
                GattCharacteristic charasteristic = this.GetCharacteristic(service, characteristic);
                if (charasteristic != null)
                {
                    // DetachBuffer hands the bytes written so far to the GATT call as an IBuffer.
                    var writer = new DataWriter();
                    writer.WriteByte(val);
                    Logger.Info(">>Starting WriteWithResponse... ");
                    GattCommunicationStatus status = await charasteristic.WriteValueAsync(
                        writer.DetachBuffer(), GattWriteOption.WriteWithoutResponse);
                    if (status != GattCommunicationStatus.Success)
                    {
                        Logger.Error("WriteByteAsync: failed to write a byte");
                    }
                    else
                    {
                        Logger.Info("<<WriteByteAsync succeeded");
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error("WriteByteAsync threw an exception: " + e.Message);
            }
            return false;
        }

        /// <summary>
        /// Same flow as WriteByteAsync, but it sends the whole array in a single write without
        /// response.
        /// </summary>
        public async Task<bool> WriteBytesAsync(byte[] val, Guid service, Guid characteristic)
        {

            if (this.Device.ConnectionStatus == BluetoothConnectionStatus.Disconnected)
            {
                Logger.Info("WriteByteAsync:" + this.Device.BluetoothAddress.ToString() +
                            this.Device.ConnectionStatus.ToString());
                return false;
            }
            try
            {
                GattCharacteristic charasteristic = this.GetCharacteristic(service, characteristic);
                if (charasteristic != null)
                {
                    var writer = new DataWriter();
                    writer.WriteBytes(val);
                    GattCommunicationStatus status = await charasteristic.WriteValueAsync(
                        writer.DetachBuffer(), GattWriteOption.WriteWithoutResponse);
                    if (status != GattCommunicationStatus.Success)
                    {
                        Logger.Error("WriteBytesAsync failed to write bytes");
                    }
                    else
                    {
                        Logger.Info("WriteBytesAsync succeeded to write on characteristic: " + characteristic);
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error("WriteBytesAsync threw an exception: " + e.Message);
            }
            return false;
        }

        /// <summary>
        /// Looks up the service and then the characteristic synchronously. When several
        /// characteristics share the UUID, it takes the first. It returns null when the device is
        /// disconnected, the service is absent, no characteristic matches, or a lookup throws.
        /// </summary>
        public GattCharacteristic GetCharacteristic(Guid serviceId, Guid charId)
        {
            if (this.Device.ConnectionStatus == BluetoothConnectionStatus.Disconnected)
            {
                Logger.Info("GetCharacteristic:" + this.Device.ConnectionStatus.ToString());
                return null;
            }
            try
            {
                GattDeviceService service = this.Device.GetGattService(serviceId);
                if (service != null)
                {
                    var characteristics = service.GetCharacteristics(charId);
                    if ((characteristics != null) && (characteristics.Count > 0))
                    {
                        var charas = characteristics.First();
                        // Sets the protection level on the returned characteristic, so later reads
                        // and writes made through it require an encrypted link.
                        charas.ProtectionLevel = GattProtectionLevel.EncryptionRequired;
                        return charas;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error("WriteBytesAsync threw an exception " + e.Message);
            }
            return null;
        }

        /// <summary>
        /// Returns true when a task with this TaskName already exists, because result starts as
        /// true and that branch is skipped. Otherwise it returns the outcome of RegisterTask, or
        /// false when access is denied or anything throws.
        /// </summary>
        public async Task<bool> RegisterConnectionTask(string entryPoint)
        {
            Logger.Info("BLEDevice:RegisterConnectionTask");
            Boolean result = true;
            try
            {
                if (this.IsTaskRegistered() == false)
                {
                    BackgroundAccessStatus bgAccess = await BackgroundExecutionManager.RequestAccessAsync();
                    // Any access status other than Denied is treated as permission to register.
                    if (bgAccess != BackgroundAccessStatus.Denied)
                    {
                        result = await this.RegisterTask(entryPoint);
                    }
                    else
                    {
                        result = false;
                    }
                    Logger.Info("BLEDevice:RegisterConnectionTask:BackgroundExecutionManager:Status:" + result.ToString());
                }
            }
            catch (Exception e)
            {
                result = false;
                Logger.Info("RegisterConnectionTask threw and exception: " + e.Message);
            }
            return result;
        }

        /// <summary>
        /// Builds a background task named by TaskName that runs entryPoint when this device's
        /// connection state changes. It returns false if creating the trigger or registering
        /// throws.
        /// </summary>
        private async Task<bool> RegisterTask(string entryPoint)
        {

            try
            {
                Logger.Info("Register BLE Connection Task: " + this.TaskName);

                var builder = new BackgroundTaskBuilder();

                builder.Name = this.TaskName;
                builder.TaskEntryPoint = entryPoint;

                DeviceConnectionChangeTrigger trigger =
                    await DeviceConnectionChangeTrigger.FromIdAsync(this.Device.DeviceId);
                // A maintained connection is requested only where the trigger reports it can keep
                // one.
                if (trigger.CanMaintainConnection)
                {
                    trigger.MaintainConnection = true;
                    Logger.Info("Set up auto reconnection: " + builder.Name);
                }

                builder.SetTrigger(trigger);

                // The handlers are attached to this instance and only log, so they add no
                // behaviour to the registered task.
                var task = builder.Register();
                task.Progress += this.BackgroundRegistrationProgress;
                task.Completed += this.BackgroundRegistrationCompleted;

                Logger.Info("Registered connection task: " + builder.Name);

                return true;
            }
            catch (Exception exception)
            {
                Logger.Error(string.Format("Failed to register connection trigger: Address:{0} {1}", this.BluetoothAddressUlong, exception));
            }

            return false;
        }

        /// <summary>
        /// Scans every background task registered by the app and matches on the name. If the list
        /// cannot be read, it returns false, and RegisterConnectionTask then tries to register.
        /// </summary>
        private bool IsTaskRegistered()
        {
            Logger.Info(string.Format("IsTaskRegistered Address:{0:x}", this.BluetoothAddressUlong));
            try
            {
                IReadOnlyDictionary<Guid, IBackgroundTaskRegistration> tasks =
                    BackgroundTaskRegistration.AllTasks;
                if (tasks.Any(t => t.Value.Name == this.TaskName))
                {
                    Logger.Info(string.Format("Found existing connection trigger task for the device {0:x}.",
                                        this.BluetoothAddressUlong));
                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.Error(string.Format("Failed to retrieve application task list. Address{0:x}. {1}",
                                    this.BluetoothAddressUlong, e));
            }
            return false;
        }

        /// <summary>
        /// Logs that the background task completed.
        /// </summary>
        private void BackgroundRegistrationCompleted(BackgroundTaskRegistration sender,
            BackgroundTaskCompletedEventArgs args)
        {
            Logger.Info("BLEConnectionTaskRegistrationCompleted");
        }

        /// <summary>
        /// Logs progress reported by the background task.
        /// </summary>
        private void BackgroundRegistrationProgress(BackgroundTaskRegistration sender,
            BackgroundTaskProgressEventArgs args)
        {
            Logger.Info("BLEConnectionTaskBackgroundRegistrationProgress");
        }

        /// <summary>
        /// Decodes the whole value as a string using the DataReader's default encoding, and returns
        /// an empty string on a non-success status. Exceptions from the read are not caught here.
        /// </summary>
        private async Task<string> ReadStringValue(GattCharacteristic charasteristic)
        {
            GattReadResult result = await charasteristic.ReadValueAsync();
            if (result.Status == GattCommunicationStatus.Success)
            {
                return
                    DataReader.FromBuffer(result.Value).ReadString(result.Value.Length);
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the first byte of the value, or 0 when the characteristic is missing or the read
        /// fails, which looks the same as a genuine zero byte. Read exceptions propagate to the
        /// caller.
        /// </summary>
        private async Task<byte> ReadByte(Guid serviceId, Guid characteristic)
        {
            GattCharacteristic charasteristic = GetCharacteristic(serviceId, characteristic);
            if (charasteristic != null)
            {
                GattReadResult result = await charasteristic.ReadValueAsync();

                if (result.Status == GattCommunicationStatus.Success)
                {
                    byte data = DataReader.FromBuffer(result.Value).ReadByte();
                    return data;
                }
            }
            return 0;
        }

    }
}
