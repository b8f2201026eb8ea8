namespace FenriVo.SmartClient {
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Resources;
    using System.Text.RegularExpressions;


    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        public static CultureInfo GetBestFitCulture(string[] preferredLanguages)
        {
            var assembly = typeof(Resources).Assembly;
            var resourceFileName = assembly.GetName().Name + ".resources.dll";
            var assemblyLocation = Path.GetDirectoryName(Uri.UnescapeDataString(new UriBuilder(assembly.CodeBase).Path));
            var supportedCultures = CultureInfo.GetCultures(CultureTypes.AllCultures)
                .Where(cultureInfo => cultureInfo.Name == DefaultEnglish.Name || cultureInfo.Name == RegionRegex.Replace(DefaultEnglish.Name, string.Empty) ||
                                      !string.IsNullOrEmpty(cultureInfo.Name) &&
                                      Directory.Exists(Path.Combine(assemblyLocation, cultureInfo.Name)) &&
                                      File.Exists(Path.Combine(assemblyLocation, cultureInfo.Name, resourceFileName)))
                .ToList();
            var preferredCultures = new List<CultureInfo>();
            foreach (var preferredLanguage in preferredLanguages)
            {
                try
                {
                    preferredCultures.Add(new CultureInfo(preferredLanguage));
                }
                catch (CultureNotFoundException)
                {
                }

                try
                {
                    preferredCultures.Add(new CultureInfo(RegionRegex.Replace(preferredLanguage, string.Empty)));
                }
                catch (CultureNotFoundException)
                {
                }
            }

            return preferredCultures.FirstOrDefault(cultureInfo => supportedCultures.Contains(cultureInfo))! ?? DefaultEnglish;
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.Equals(null, resourceMan)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("FenriVo.SmartClient.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string StatusBarTooltip => ResourceManager.GetString("231140", resourceCulture) ?? string.Empty;
        
        public static string OKButton => ResourceManager.GetString("231150", resourceCulture) ?? string.Empty;
        
        public static string YesButton => ResourceManager.GetString("231151", resourceCulture) ?? string.Empty;
        
        public static string NoButton => ResourceManager.GetString("231152", resourceCulture) ?? string.Empty;

        private static readonly Regex RegionRegex = new Regex("-[A-Z]+$");

        private static readonly CultureInfo DefaultEnglish = new CultureInfo("en-US");

        public static class ConnectUfoDialog
        {
            public static string Title => ResourceManager.GetString("90024", resourceCulture) ?? string.Empty;

            public static string OfflinePageConnectionFailed => ResourceManager.GetString("201893", resourceCulture) ?? string.Empty;

            public static string OfflinePageMessage => ResourceManager.GetString("201901", resourceCulture) ?? string.Empty;

            public static string OfflinePageRetry => ResourceManager.GetString("201891", resourceCulture) ?? string.Empty;

            public static class CloseDialog
            {
                public static string MessageText => ResourceManager.GetString("90000", resourceCulture) ?? string.Empty;

                public static string InformativeText => ResourceManager.GetString("231166", resourceCulture) ?? string.Empty;
            }
        }

        public static class StatusBarMenu
        {
            public static string Connect => ResourceManager.GetString("90025", resourceCulture) ?? string.Empty;
            
            public static string About => ResourceManager.GetString("231158", resourceCulture) ?? string.Empty;
            
            public static string Quit => ResourceManager.GetString("231159", resourceCulture) ?? string.Empty;
            
            public static string Help => ResourceManager.GetString("231160", resourceCulture) ?? string.Empty;
            
            public static string NoHelpAvailableTitle => ResourceManager.GetString("231750", resourceCulture) ?? string.Empty;
            
            public static string NoHelpAvailableMessage => ResourceManager.GetString("231751", resourceCulture) ?? string.Empty;
        }
        
        public static class StatusView
        {
            public static string StatusItemLabel => ResourceManager.GetString("231141", resourceCulture) ?? string.Empty;
            
            public static string StatusItemTextFalse => ResourceManager.GetString("231142", resourceCulture) ?? string.Empty;
            
            public static string StatusItemTextPerhaps => ResourceManager.GetString("231275", resourceCulture) ?? string.Empty;
            
            public static string StatusItemTextTrue => ResourceManager.GetString("231143", resourceCulture) ?? string.Empty;
            
            public static string ServerNameLabel => ResourceManager.GetString("90007", resourceCulture) ?? string.Empty;

            public static string ProductVersionLabel => ResourceManager.GetString("204030", resourceCulture) ?? string.Empty;

            public static string InstallerPackageNameLabel => ResourceManager.GetString("204031", resourceCulture) ?? string.Empty;

            public static string InstallerPackageVersionLabel => ResourceManager.GetString("204032", resourceCulture) ?? string.Empty;

            public static string LocationLabel => ResourceManager.GetString("203700", resourceCulture) ?? string.Empty;
            
            public static string ResetLocationButton => ResourceManager.GetString("203701", resourceCulture) ?? string.Empty;
            
            public static string Title => ResourceManager.GetString("231140", resourceCulture) ?? string.Empty;
            
            public static string ReconnectButton => ResourceManager.GetString("231144", resourceCulture) ?? string.Empty;
            
            public static string PeerIdLabel => ResourceManager.GetString("231147", resourceCulture) ?? string.Empty;
            
            public static string CloseButton => ResourceManager.GetString("231148", resourceCulture) ?? string.Empty;

            public static class Diagnostic
            {
                public static string SendDiagnosticsButton => ResourceManager.GetString("203885", resourceCulture) ?? string.Empty;
                
                public static string SaveLogButton => ResourceManager.GetString("231149", resourceCulture) ?? string.Empty;
                
                public static string CancelButton => ResourceManager.GetString("40259", resourceCulture) ?? string.Empty;
                
                public static string SelectOtherFolderButton => ResourceManager.GetString("203895", resourceCulture) ?? string.Empty;
                
                public static string SendDiagnosticsTitle => ResourceManager.GetString("203888", resourceCulture) ?? string.Empty;
                
                public static string SendDiagnosticsMessage => ResourceManager.GetString("203886", resourceCulture) ?? string.Empty;
                
                public static string SendDiagnosticsErrorTitle => ResourceManager.GetString("203889", resourceCulture) ?? string.Empty;
                
                public static string SendDiagnosticsErrorMessage => ResourceManager.GetString("203887", resourceCulture) ?? string.Empty;
                
                public static string SaveDiagnosticsErrorTitle => ResourceManager.GetString("203893", resourceCulture) ?? string.Empty;
                
                public static string SaveDiagnosticsErrorMessage => ResourceManager.GetString("203894", resourceCulture) ?? string.Empty;
                
                public static string AlertMessageText => ResourceManager.GetString("231153", resourceCulture) ?? string.Empty;
                
                public static string AlertInformativeText => ResourceManager.GetString("231154", resourceCulture) ?? string.Empty;
                
                public static string SavePanelSaveButton => ResourceManager.GetString("231155", resourceCulture) ?? string.Empty;
            }
        }
        
        public static class AppInitializationError
        {
            public static string Caption => ResourceManager.GetString("231140", resourceCulture) ?? string.Empty;
            
            public static string Text => ResourceManager.GetString("231145", resourceCulture) ?? string.Empty;
            
            public static string SingleInstanceMessage => ResourceManager.GetString("231146", resourceCulture) ?? string.Empty;
        }
        
        public static class ConfirmQuitSmartClient
        {
            public static string MessageText => ResourceManager.GetString("231156", resourceCulture) ?? string.Empty;
            
            public static string InformativeText => ResourceManager.GetString("231157", resourceCulture) ?? string.Empty;
        }
        
        public static class IppStatusDialog
        {
            public static string Title => ResourceManager.GetString("231161", resourceCulture) ?? string.Empty;
            
            public static string ConnectedServerLabel => ResourceManager.GetString("231162", resourceCulture) ?? string.Empty;
            
            public static string CheckConnectionButton => ResourceManager.GetString("231165", resourceCulture) ?? string.Empty;
        }

        public static class ConfirmQuitWebSubmissionHelper
        {
            public static string MessageText => ResourceManager.GetString("231163", resourceCulture) ?? string.Empty;
            
            public static string InformativeText => ResourceManager.GetString("231164", resourceCulture) ?? string.Empty;
        }
        
        public static class LocationSelectionDialog
        {
            public static string Title => ResourceManager.GetString("231167", resourceCulture) ?? string.Empty;
        }

        public static class DeviceSelectionDialog
        {
            public static string Retry => ResourceManager.GetString("201891", resourceCulture) ?? string.Empty;

            public static string Title => ResourceManager.GetString("231167", resourceCulture) ?? string.Empty;

            public static class Content
            {
                public static string SelectPrinter => ResourceManager.GetString("52724", resourceCulture) ?? string.Empty;

                public static string SelectPrinterPlaceholder => ResourceManager.GetString("52742", resourceCulture) ?? string.Empty;
            
                public static string UnableToSendToUniflowOnline => ResourceManager.GetString("52723", resourceCulture) ?? string.Empty;

                public static string UnableToSendToPrinter => ResourceManager.GetString("52725", resourceCulture) ?? string.Empty;

                public static string SelectedPrinterRemoved => ResourceManager.GetString("52726", resourceCulture) ?? string.Empty;

                public static string SelectedPrinterRemovedPlaceholder => ResourceManager.GetString("52743", resourceCulture) ?? string.Empty;

                public static string SelectedPrinterIsLocked => ResourceManager.GetString("52753", resourceCulture) ?? string.Empty;

                public static string ServerErrorOccurred => ResourceManager.GetString("90020", resourceCulture) ?? string.Empty;

                public static string ServiceUnavailable => ResourceManager.GetString("90021", resourceCulture) ?? string.Empty;

                public static string ButtonLabelCancel => ResourceManager.GetString("40259", resourceCulture) ?? string.Empty;

                public static string LastUsedPrinter => ResourceManager.GetString("52730", resourceCulture) ?? string.Empty;

                public static string SecurePrintTitle => ResourceManager.GetString("52729", resourceCulture) ?? string.Empty;

                public static string SecurePrintDescription => ResourceManager.GetString("52731", resourceCulture) ?? string.Empty;

                public static string RememberChoice => ResourceManager.GetString("52732", resourceCulture) ?? string.Empty;

                public static string Option15Minutes => ResourceManager.GetString("52733", resourceCulture) ?? string.Empty;

                public static string Option30Minutes => ResourceManager.GetString("52734", resourceCulture) ?? string.Empty;

                public static string Option60Minutes => ResourceManager.GetString("52735", resourceCulture) ?? string.Empty;

                public static string ConvertToSecurePrint => ResourceManager.GetString("52728", resourceCulture) ?? string.Empty;

                public static string NoDevicesAvailable => ResourceManager.GetString("52727", resourceCulture) ?? string.Empty;

                public static string SelectedPrinterDoesNotSupportFinishingOptions => ResourceManager.GetString("231168", resourceCulture) ?? string.Empty;
            
                public static string CouldNotConnectToUniflowOnline => ResourceManager.GetString("52749", resourceCulture) ?? string.Empty;

                public static string ProblemConnectingToUniflowOnline => ResourceManager.GetString("52750", resourceCulture) ?? string.Empty;
            }
        }
        
        public static class UniFlowOnlineSubmissionService
        {
            public static string Title => ResourceManager.GetString("203708", resourceCulture) ?? string.Empty;
            
            public static string ServerError => ResourceManager.GetString("203705", resourceCulture) ?? string.Empty;
            
            public static string TimeoutError => ResourceManager.GetString("203706", resourceCulture) ?? string.Empty;

            public static string NetworkError => ResourceManager.GetString("203789", resourceCulture) ?? string.Empty;

            public static string GenericError => ResourceManager.GetString("203707", resourceCulture) ?? string.Empty;
            
            public static string InvalidIppConfiguration => ResourceManager.GetString("203764", resourceCulture) ?? string.Empty;
        
            public static string PrintError => ResourceManager.GetString("203882", resourceCulture) ?? string.Empty;

            public static string DocumentTooLargeError => ResourceManager.GetString("203883", resourceCulture) ?? string.Empty;
        }
    }
}
