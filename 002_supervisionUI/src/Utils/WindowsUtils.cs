/*
 * Checks the host PC for the page flow: whether a named process is running, and whether power
 * allows supervision, which device selection checks before listing devices.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;

namespace supervisionUI.Utils
{
  public static class WindowsUtils
  {
    /// <summary>
    /// Case-sensitive substring match on process names, so "iTunes" also matches any longer name
    /// containing it.
    /// </summary>
    public static bool IsProcessRunningInForeground(string processName) => Process.GetProcesses().Any(p => p.ProcessName.Contains(processName));

    public static bool IsWindowsPowerSufficient()
    {
      PowerStatus powerStatus = SystemInformation.PowerStatus;
      BatteryChargeStatus batteryChargeStatus = SystemInformation.PowerStatus.BatteryChargeStatus;
      Logger.Log("Utility::IsWindowsPowerSufficient() Charge Status:" + batteryChargeStatus, LogLevel.INFO, nameof (IsWindowsPowerSufficient));
      Logger.Log("Utility::IsWindowsPowerSufficient() Battery Percent Remaining:" + powerStatus.BatteryLifePercent, LogLevel.INFO, nameof (IsWindowsPowerSufficient));
      switch (batteryChargeStatus)
      {
        case BatteryChargeStatus.Charging:
        case BatteryChargeStatus.NoSystemBattery:
        case BatteryChargeStatus.Unknown:
          return true;
        default:
          // BatteryChargeStatus is a flags enum, so combined values such as High|Charging miss the
          // exact cases above and land here.
          if ((batteryChargeStatus & BatteryChargeStatus.Charging) == BatteryChargeStatus.Charging)
            return true;
          // BatteryLifePercent is a fraction, so 0.35 passes and 0.15 fails.
          return powerStatus.BatteryLifePercent >= 0.2;
      }
    }
  }
}
