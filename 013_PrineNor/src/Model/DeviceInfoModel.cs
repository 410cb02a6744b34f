/*
 * Holds device status as plain settable properties with no logic: power and temperature each as a
 * display string plus a numeric value, alongside visibility flags, image URIs and a WPF brush.
 * Nothing links or validates them, so callers must keep each string consistent with its number.
 */
using System.Windows;
using System;
using System.Windows.Media;

namespace PrineNor.Model
{
    public class DeviceInfoModel
    {
        public string NewalertsNum { get; set; }
        public string SoftwareupNum { get; set; }
        public bool SoftVisibility { get; set; }
        public bool WalertsVisibility { get; set; }
        public bool SoftVisibility1 { get; set; }
        public bool WalertsVisibility1 { get; set; }
        public bool IsRSPEnabled { get; set; }

        /// <summary>
        /// Set separately from the double below; neither property updates the other.
        /// </summary>
        public string SysPowerConsumptions { get; set; }
        public double SysPowerConsumptionsValue { get; set; }

        public Uri ACDCSource { get; set; }
        public bool Bat1Visibility { get; set; }
        public bool BatVisibility { get; set; }
        public Brush HealthStroke { get; set; }
        public Uri TempSource { get; set; }
        public Uri ACDConnectSource { get; set; }
        public Uri ACDCDisconnectSource { get; set; }
        public bool TempVisibility { get; set; }
        public bool lblTempVisibility { get; set; }


        /// <summary>
        /// Same string-and-number pairing as the power properties.
        /// </summary>
        public string InternalTemp { get; set; }
        public double InternalTempValue { get; set; }
        public bool alertInfoVisibility { get; set; }
    }
}
