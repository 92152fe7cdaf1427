/*
 * Defines two settings groups built from parameter objects: application-level hardware output
 * (frame rate, frame sync and gateway IP address) and project-level device monitoring. Each
 * constructor creates its parameters, registers them in the base List, fills in the defaults and
 * then subscribes to changes.
 */
using AlbeDor.CommonEntities.Settings;
using AlbeDor.CommonEntities.UniParams;
using AlbeDor.UI.Strings;
using System.Collections.Generic;

namespace AlbeDor.Hardware.Equipment.Settings
{
    public class HardwareSettings : BaseSetting
    {
        public HardwareSettings()
        {
            Location = SettingsLocation.Application;
            UseFrameSync = new BoolParam(Resources.UseFrameSync, $"UseFrameSync", ControlParamEnum.CheckEdit);
            DmxFps = new IntParam(Resources.DmxFps, $"DmxFps", ControlParamEnum.TextEditorWithMask);
            IpAddress = new StringParam(Resources.IpAddress, $"IpAddress", ControlParamEnum.TextEdit);

            List.AddRange(new UniParam[]
            {
                DmxFps,
                UseFrameSync,
                IpAddress
            });

            // Sets the defaults before SubscriptionChanges, so filling them in does not raise
            // change events.
            ToDefault();
            SubscriptionChanges();
        }

        public BoolParam UseFrameSync { get;  }

        /// <summary>
        /// A plain property that is not added to List, unlike the parameters.
        /// </summary>
        public bool MonitorUsbPorts { get; set; }

        public IntParam DmxFps { get; }
        public StringParam IpAddress { get; }

        public override void ToDefault()
        {
            // 24 fps matches SynchroSender's initial rate. An empty IpAddress fails to parse
            // there, so no gateway exists until a real address is set.
            DmxFps.Value = 24;
            IpAddress.Value = "";
            UseFrameSync.Value = false;
        }
    }

    public class MonitorSettings : BaseSetting
    {
        public MonitorSettings()
        {
            Location = SettingsLocation.Project;
            UseSystemPolling = new BoolParam("Use system polling", $"UseSystemPolling", ControlParamEnum.CheckEdit);
            // The period is limited to between 3 and 3600 seconds.
            SystemPollPeriodSec = new IntParam("System poll period", $"SystemPollPeriod", ControlParamEnum.TextEditorWithMask) { Minimum = 3, Maximum = 3600}; // sec
            OnlyIdlePolling = new BoolParam("Only idle polling", $"OnlyIdlePolling", ControlParamEnum.CheckEdit);
            // Allows between 1 and 10 failures.
            FailsThreshold = new IntParam("Fails threshold", $"FailsThreshold", ControlParamEnum.TextEditorWithMask) { Minimum = 1, Maximum = 10};

            List.AddRange(new UniParam[]
            {
                UseSystemPolling,
                SystemPollPeriodSec,
                OnlyIdlePolling,
                FailsThreshold
            });

            ToDefault();
            SubscriptionChanges();
        }

        public BoolParam UseSystemPolling { get;  }
        public IntParam SystemPollPeriodSec { get; }
        public BoolParam OnlyIdlePolling { get; }
        public IntParam FailsThreshold { get; }

        public override void ToDefault()
        {
            // Every default falls inside the ranges set in the constructor, for example 10 seconds
            // within 3 to 3600.
            SystemPollPeriodSec.Value = 10;
            UseSystemPolling.Value = true;
            OnlyIdlePolling.Value = true;
            FailsThreshold.Value = 3;
        }
    }
}
