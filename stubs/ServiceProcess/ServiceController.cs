// Stand-in for System.ServiceProcess.ServiceController, whose Mono build throws NotImplementedException off Windows.
// Each service and its state live where Windows registers services: HKLM\SYSTEM\CurrentControlSet\Services\<name>
// in Mono's registry (value "Status"); a service is a registry entry here, no process is run.
using System;
using System.Linq;
using Microsoft.Win32;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4,
        ContinuePending = 5,
        PausePending = 6,
        Paused = 7
    }

    public class ServiceController
    {
        private const string ServicesKey = @"SYSTEM\CurrentControlSet\Services";

        public ServiceController(string name)
        {
            ServiceName = name;
        }

        public string ServiceName { get; private set; }

        public ServiceControllerStatus Status
        {
            get
            {
                using (RegistryKey key = OpenServiceKey(false))
                {
                    // Read afresh from the registry on every access, whereas the real class caches
                    // the status until Refresh is called; a service with no Status value reads as
                    // Stopped.
                    return (ServiceControllerStatus)Convert.ToInt32(key.GetValue("Status", (int)ServiceControllerStatus.Stopped));
                }
            }
        }

        public static ServiceController[] GetServices()
        {
            using (RegistryKey services = Registry.LocalMachine.OpenSubKey(ServicesKey))
            {
                if (services == null)
                    return new ServiceController[0];
                // Mono's registry keeps key names in lower case; the name as registered is the DisplayName.
                return services.GetSubKeyNames().Select(name => new ServiceController(ServiceNameOf(services, name))).ToArray();
            }
        }

        private static string ServiceNameOf(RegistryKey services, string keyName)
        {
            using (RegistryKey key = services.OpenSubKey(keyName))
            {
                return Convert.ToString(key.GetValue("DisplayName", keyName));
            }
        }

        public void Start()
        {
            // Goes straight to Running with no StartPending step, and does not throw when the
            // service is already running as the real class does.
            SetStatus(ServiceControllerStatus.Running);
        }

        public void Stop()
        {
            SetStatus(ServiceControllerStatus.Stopped);
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            DateTime until = DateTime.Now + timeout;
            while (Status != desiredStatus)
            {
                if (DateTime.Now > until)
                    throw new System.TimeoutException("Time out has expired and the operation has not been completed.");
                System.Threading.Thread.Sleep(250);
            }
        }

        private void SetStatus(ServiceControllerStatus status)
        {
            using (RegistryKey key = OpenServiceKey(true))
            {
                key.SetValue("Status", (int)status);
            }
        }

        private RegistryKey OpenServiceKey(bool writable)
        {
            RegistryKey key = Registry.LocalMachine.OpenSubKey(ServicesKey + "\\" + ServiceName, writable);
            if (key == null)
                throw new InvalidOperationException(string.Format("Service {0} was not found on computer '.'.", ServiceName));
            return key;
        }
    }
}
