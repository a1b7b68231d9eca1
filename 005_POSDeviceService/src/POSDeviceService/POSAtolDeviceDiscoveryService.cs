/*
 * Finds an Atol fiscal printer by calling POSDeviceFiscalPrinterAtol.DetectDevice and reports at
 * most one POSDeviceFiscalPrinterInfo, named after the detected model. Create turns such an info
 * back into a POSDeviceFiscalPrinterAtol. MEF exports it as an IPOSDeviceDiscoveryService with a
 * non-shared policy, so each import gets its own instance.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Microsoft.Win32;

namespace POSDeviceService
{
    /// <summary>
    /// Служба обнаружения устройств фискальных регистраторов.
    /// </summary>
    [Export(typeof(IPOSDeviceDiscoveryService))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class POSAtolDeviceDiscoveryService : POSDeviceDiscoveryServiceBase
    {
        private const string FISCAL_PRINTER_REG_PATH = @"SOFTWARE\OLEforRetail\ServiceOPOS\FiscalPrinter";

        public override IPOSDevice Create(IPOSDeviceInfo deviceInfo)
        {
            if(deviceInfo == null)
            {
                throw new System.ArgumentNullException(nameof(deviceInfo));
            }
            if(deviceInfo.Type != POSDeviceType.FiscalPrinter)
            {
                throw new System.NotSupportedException();
            }

            // The cast throws InvalidCastException if an info reports the FiscalPrinter type but
            // is not a POSDeviceFiscalPrinterInfo.
            POSDeviceFiscalPrinterInfo info = (POSDeviceFiscalPrinterInfo) deviceInfo;
            return new POSDeviceFiscalPrinterAtol(info.Name, this, info.DisplayName, info.AccessPassword);
        }

        public override T Create<T>(IPOSDeviceInfo deviceInfo)
        {
            return base.Create<T>(deviceInfo);
        }

        public override IEnumerable<IPOSDeviceInfo> Get()
        {
            // Get is an iterator, so detection runs only when the result is enumerated, and again
            // on every enumeration. A null result yields an empty sequence.
            FiscalPrinterAtolParameters parameters = POSDeviceFiscalPrinterAtol.DetectDevice();
            if(parameters != null)
            {
                yield return new POSDeviceFiscalPrinterInfo(parameters.ModelName, this);
            }
        }

        public override IEnumerable<IPOSDeviceInfo> Get(POSDeviceType type)
        {
            if(type != POSDeviceType.FiscalPrinter)
            {
                return Enumerable.Empty<IPOSDeviceInfo>();
            }
            return base.Get(type);
        }
    }
}
