/*
 * Holds the universal output queue's IPP settings in universaloutputqueueipp.conf. These are the
 * printer list, four switches and a maximum request payload length. Internally each value is
 * nullable. Update sets all six at once and Invalidate clears all six, and each raises a change
 * notification that saves the file. While the values are cleared, every interface getter throws
 * InvalidIppConfigurationException. A mutex guards the getters and the two bulk operations, so a
 * reader cannot see a half-applied Update or Invalidate. ResumeAfterChanged registers a callback
 * that runs once, on the next change.
 */
using Newtonsoft.Json;
using FenriVo.SmartClient.Data.Configuration;
using FenriVo.SmartClient.Data.Configuration.Abstraction;
using FenriVo.SmartClient.Data.Configuration.Implementation;
using FenriVo.Utility.Contracts;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace FenriVo.SmartClientMac.Data.Configuration.Implementation
{
    internal class UniversalOutputQueueIppConfiguration : Configuration, IUniversalOutputQueueIppConfiguration
    {
        public UniversalOutputQueueIppConfiguration(ISystemConfiguration systemConfiguration) : base(FilePermission.ReadWriteOwner)
        {
            // The defaults are set before Load, so they are already in place when the file is
            // read. They stay in place when the folder does not yet exist. Zero-trust
            // configuration and always showing the selection window start enabled, the queue and
            // the secure print option start disabled, and the payload limit starts at 100000000.
            printers = new List<IppPrinter>(0);
            isUniversalOutputQueueEnabled = false;
            isSecurePrintOptionEnabled = false;
            isSelectionWindowAlwaysShown = true;
            isZeroTrustConfigurationEnabled = true;
            maximumRequestPayloadLength = 100000000;

            // Only the folder's existence is checked here. A missing folder is created and the
            // defaults above are kept.
            if (systemConfiguration.UniversalOutputQueueIppConfigurationPath.Directory.Exists)
            {
                Load(systemConfiguration.UniversalOutputQueueIppConfigurationPath);
            }
            else
            {
                systemConfiguration.UniversalOutputQueueIppConfigurationPath.Directory.Create();
            }

            // Attached before any other handler, so on each change the file is saved before any
            // callbacks added later run.
            ConfigurationChanged += (sender, args) => Save(systemConfiguration.UniversalOutputQueueIppConfigurationPath);
        }

        #region Implementation of IIpp

        /// <summary>
        /// A null value means the configuration was invalidated or was stored without this member.
        /// Such a value throws instead of returning a default.
        /// </summary>
        IReadOnlyList<IIppPrinter> IUniversalOutputQueueIppConfiguration.Printers => Printers ?? throw new InvalidIppConfigurationException();
        bool IUniversalOutputQueueIppConfiguration.IsUniversalOutputQueueEnabled => IsUniversalOutputQueueEnabled ?? throw new InvalidIppConfigurationException();
        bool IUniversalOutputQueueIppConfiguration.IsSecurePrintOptionEnabled => IsSecurePrintOptionEnabled ?? throw new InvalidIppConfigurationException();
        bool IUniversalOutputQueueIppConfiguration.IsSelectionWindowAlwaysShown => IsSelectionWindowAlwaysShown ?? throw new InvalidIppConfigurationException();
        bool IUniversalOutputQueueIppConfiguration.IsZeroTrustConfigurationEnabled => IsZeroTrustConfigurationEnabled ?? throw new InvalidIppConfigurationException();
        ulong IUniversalOutputQueueIppConfiguration.MaximumRequestPayloadLength => MaximumRequestPayloadLength ?? throw new InvalidIppConfigurationException();

        /// <summary>
        /// The getter takes the mutex so it cannot read while Update or Invalidate is halfway
        /// through. The private setter takes no lock, because it is called only inside those locked
        /// methods or during loading.
        /// </summary>
        [JsonProperty("Printers")]
        private IReadOnlyList<IIppPrinter> Printers
        {
            get
            {
                try
                {
                    mutex.WaitOne();

                    return printers;
                }
                finally
                {
                    mutex.ReleaseMutex();
                }
            }

            set => printers = value;
        }
        private IReadOnlyList<IIppPrinter> printers;

        [JsonProperty("IsUniversalOutputQueueEnabled")]
        private bool? IsUniversalOutputQueueEnabled
        {
            get
            {
                try
                {
                    mutex.WaitOne();

                    return isUniversalOutputQueueEnabled;
                }
                finally
                {
                    mutex.ReleaseMutex();
                }
            }
            set => isUniversalOutputQueueEnabled = value;
        }
        private bool? isUniversalOutputQueueEnabled;

        [JsonProperty("IsSecurePrintOptionEnabled")]
        private bool? IsSecurePrintOptionEnabled
        {
            get
            {
                try
                {
                    mutex.WaitOne();

                    return isSecurePrintOptionEnabled;
                }
                finally
                {
                    mutex.ReleaseMutex();
                }
            }
            set => isSecurePrintOptionEnabled = value;
        }
        private bool? isSecurePrintOptionEnabled;

        [JsonProperty("IsSelectionWindowAlwaysShown")]
        private bool? IsSelectionWindowAlwaysShown
        {
            get
            {
                try
                {
                    mutex.WaitOne();

                    return isSelectionWindowAlwaysShown;
                }
                finally
                {
                    mutex.ReleaseMutex();
                }
            }
            set => isSelectionWindowAlwaysShown = value;
        }
        private bool? isSelectionWindowAlwaysShown;

        [JsonProperty("IsZeroTrustConfigurationEnabled")]
        private bool? IsZeroTrustConfigurationEnabled
        {
            get
            {
                try
                {
                    mutex.WaitOne();

                    return isZeroTrustConfigurationEnabled;
                }
                finally
                {
                    mutex.ReleaseMutex();
                }
            }
            set => isZeroTrustConfigurationEnabled = value;
        }
        private bool? isZeroTrustConfigurationEnabled;

        [JsonProperty("MaximumRequestPayloadLength")]
        private ulong? MaximumRequestPayloadLength
        {
            get
            {
                try
                {
                    mutex.WaitOne();

                    return maximumRequestPayloadLength;
                }
                finally
                {
                    mutex.ReleaseMutex();
                }
            }
            set => maximumRequestPayloadLength = value;
        }
        private ulong? maximumRequestPayloadLength;

        /// <summary>
        /// The mutex is held across all six assignments and the notification. Another thread's
        /// getter therefore blocks until the whole update is done.
        /// </summary>
        void IUniversalOutputQueueIppConfiguration.Update(IReadOnlyList<IIppPrinter> printers, bool isUniversalOutputQueueEnabled, bool isSecurePrintOptionEnabled, bool isSelectionWindowAlwaysShown, bool isZeroTrustConfigurationEnabled, ulong maximumRequestPayloadLength)
        {
            try
            {
                mutex.WaitOne();

                Printers = printers;
                IsUniversalOutputQueueEnabled = isUniversalOutputQueueEnabled;
                IsSecurePrintOptionEnabled = isSecurePrintOptionEnabled;
                IsSelectionWindowAlwaysShown = isSelectionWindowAlwaysShown;
                IsZeroTrustConfigurationEnabled = isZeroTrustConfigurationEnabled;
                MaximumRequestPayloadLength = maximumRequestPayloadLength;

                // The notification runs while the mutex is still held. A handler on this thread
                // can still read the getters, because Mutex lets its owning thread acquire it
                // again.
                NotifyConfigurationChanged();
            }
            finally
            {
                mutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// Setting every value to null makes all interface getters throw until the next Update. The
        /// cleared state is also saved to the file through the change notification.
        /// </summary>
        void IUniversalOutputQueueIppConfiguration.Invalidate()
        {
            try
            {
                mutex.WaitOne();

                Printers = null;
                IsUniversalOutputQueueEnabled = null;
                IsSecurePrintOptionEnabled = null;
                IsSelectionWindowAlwaysShown = null;
                IsZeroTrustConfigurationEnabled = null;
                MaximumRequestPayloadLength = null;

                NotifyConfigurationChanged();
            }
            finally
            {
                mutex.ReleaseMutex();
            }
        }

        void IUniversalOutputQueueIppConfiguration.ResumeAfterChanged(Action resumeAction)
        {
            // The variable is declared before the lambda so the handler can refer to itself and
            // unsubscribe. resumeAction therefore runs on only the next change, after the save
            // handler.
            EventHandler eventHandler = null; 
            eventHandler = (sender, e) => {
                resumeAction();
                ConfigurationChanged -= eventHandler;
            };

            ConfigurationChanged += eventHandler;
        }

        #endregion Implementation of IIpp

        /// <summary>
        /// The mutex is created unowned, in the constructor's field initialization, and is shared
        /// by all getters and both bulk operations.
        /// </summary>
        private readonly Mutex mutex = new Mutex(false);
    }
}
