namespace FenriVo.SmartClient.Shared {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using FenriVo.Utility.System.IO;


    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceManager;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        private static readonly Regex RegionRegex = new Regex("-[A-Z]+$");
        private static readonly System.Globalization.CultureInfo DefaultEnglish = new System.Globalization.CultureInfo("en-US");

        /// <summary>
        /// Determines the best suited culture to use with the application extracted from a list of preferred languages.
        /// </summary>
        /// <param name="preferredLanguages">Languages from Culture.PreferredLanguage.</param>
        /// <returns>Returns the best suited related CultureInfo.  Will default to English.</returns>
        public static System.Globalization.CultureInfo GetBestFitCulture(string[] preferredLanguages) {
            var containingAssembly = typeof(Resources).Assembly;
            var assemblyDirectory = new FileInfo(containingAssembly.Location).Directory;
            var resourceFileName = containingAssembly.GetName().Name + ".resources.dll";    

            var supportedCultures = System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.AllCultures)
                .Where(cultureInfo => {
                    if (String.IsNullOrEmpty(cultureInfo.Name)) {
                        return false;
                    }
                    if (cultureInfo.Name == DefaultEnglish.Name || cultureInfo.Name == RegionRegex.Replace(DefaultEnglish.Name, string.Empty)) {
                        return true;
                    }
                    var d = assemblyDirectory.GetDirectory(cultureInfo.Name);
                    return d.Exists && d.GetFile(resourceFileName).Exists;
                }).ToList();

            var prefferedCultures = new List<System.Globalization.CultureInfo>();
            foreach (string lang in preferredLanguages) {
                try {
                    prefferedCultures.Add(new System.Globalization.CultureInfo(lang));
                } catch (System.Globalization.CultureNotFoundException) {
                    // silently ignore unparsable languages
                }
                try {
                    prefferedCultures.Add(new System.Globalization.CultureInfo(RegionRegex.Replace(lang, string.Empty)));
                } catch (System.Globalization.CultureNotFoundException) {
                    // silently ignore unparsable languages
                }
            }

            return prefferedCultures.FirstOrDefault(l => supportedCultures.Contains(l)) ?? DefaultEnglish;
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceManager, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("FenriVo.SmartClient.Shared.Resources", typeof(Resources).Assembly);
                    resourceManager = temp;
                }
                return resourceManager;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

		public static string StatusBarTooltip {
			get {
				return ResourceManager.GetString("231140", resourceCulture)??String.Empty;
			}
		}

		public static string OKButton {
			get {
				return ResourceManager.GetString("231150", resourceCulture)??String.Empty;
			}
		}

		public static string YesButton {
			get {
				return ResourceManager.GetString("231151", resourceCulture)??String.Empty;
			}
		}

		public static string NoButton {
			get {
				return ResourceManager.GetString("231152", resourceCulture)??String.Empty;
			}
		}

		/// <summary>
		///   Defines the class for any View or Controller in Connect UFO
		/// </summary>
		public static class ConnectUfoDialog {
			/// <summary>
			///   Title of Connect UFO Dialog
			/// </summary>
			public static string Title {
                get {
                    return Resources.ResourceManager.GetString("90024", Resources.resourceCulture)??String.Empty;
                }
            }
            
            /// <summary>
            ///   Defines the class for Offline Page in Connect UFO Dlg
            /// </summary>
            public static class OfflinePage {
                /// <summary>
                ///   Title of the Offline Page
                /// </summary>
                public static string Title {
                    get {
                        return Resources.ResourceManager.GetString("201893", Resources.resourceCulture)??String.Empty;
                    }
                }
                
                /// <summary>
                ///   Message of the Offline Page
                /// </summary>
                public static string Message {
                    get {
                        return Resources.ResourceManager.GetString("201901", Resources.resourceCulture)??String.Empty;
                    }
                }
                
                /// <summary>
                ///   Retry-button
                /// </summary>
                public static string Retry {
                    get {
                        return Resources.ResourceManager.GetString("201891", Resources.resourceCulture)??String.Empty;
                    }
                }
            }

			/// <summary>
			///   Defines the text and title for the Close confirmatino box in the SmartClient
			/// </summary>
			public static class CloseDialog {
				public static string Title {
					get {
						return Resources.ResourceManager.GetString("90000", Resources.resourceCulture)??String.Empty;
					}
				}

				public static string Message {
					get {
						return Resources.ResourceManager.GetString("231166", Resources.resourceCulture)??String.Empty;
					}
				}
			}

        }

		public static class StatusBarMenu {
			public static string Connect {
				get {
					return Resources.ResourceManager.GetString("90025", Resources.resourceCulture)??String.Empty;
				}
			}

			public static string About {
				get {
					return Resources.ResourceManager.GetString("231158", Resources.resourceCulture)??String.Empty;
				}
			}

			public static string Quit {
				get {
					return Resources.ResourceManager.GetString("231159", Resources.resourceCulture)??String.Empty;
				}
			}
            
            public static string Help {
                get {
                    return Resources.ResourceManager.GetString("231160", Resources.resourceCulture)??String.Empty;
                }
            }

			public static class NoHelpAvailableDialog {
				public static string Title {
					get {
						return Resources.ResourceManager.GetString("231750", Resources.resourceCulture)??String.Empty;
					}
				}

				public static string Message {
					get {
						return Resources.ResourceManager.GetString("231751", Resources.resourceCulture)??String.Empty;
					}
				}
			}

        }
        
 		/// <summary>
		///   Defines text for update failed dialog.
		/// </summary>
		public static class UpdateFailed {
			/// <summary>
			///   Text for dialog title.
			/// </summary>
			public static string Title {
				get {
					return Resources.ResourceManager.GetString("52774");
				}
			}
			
			/// <summary>
			///   Text for dialog message.
			/// </summary>
			public static string Message {
				get {
					return Resources.ResourceManager.GetString("52775");
				}
			}
		}

		/// <summary>
		///   Defines the class for any View or Controller in the statusView Popup
		/// </summary>
		public static class StatusView {
			public static string StatusItemLabel {
				get {
					return Resources.ResourceManager.GetString("231141", Resources.resourceCulture)??String.Empty;
				}
			}

			public static string ServerNameLabel {
				get {
					return Resources.ResourceManager.GetString("90007", Resources.resourceCulture)??String.Empty;
				}
			}

			public static string ProductVersionLabel {
				get {
					return Resources.ResourceManager.GetString("204030", Resources.resourceCulture)??String.Empty;
				}
			}

			public static string InstallerPackageNameLabel {
				get {
					return Resources.ResourceManager.GetString("204031", Resources.resourceCulture)??String.Empty;
				}
			}

			public static string InstallerPackageVersionLabel {
				get {
					return Resources.ResourceManager.GetString("204032", Resources.resourceCulture)??String.Empty;
				}
			}

			public static string Title {
				get {
					return Resources.ResourceManager.GetString("231140", Resources.resourceCulture)??String.Empty;
				}
			}

			public static string ReconnectButton {
				get {
					return Resources.ResourceManager.GetString("231144", Resources.resourceCulture)??String.Empty;
				}
			}

			public static string PeerIdLabel {
				get {
					return Resources.ResourceManager.GetString("231147", Resources.resourceCulture)??String.Empty;
				}
			}

			/// <summary>
			///   Looks up a localized string similar to Location:.
			/// </summary>
			public static string LocationLabel {
				get {
					return Resources.ResourceManager.GetString("203700", Resources.resourceCulture)??String.Empty;
				}
			}

			/// <summary>
			///   Looks up a localized string similar to Reset.
			/// </summary>
			public static string ResetLocationButton {
				get {
					return Resources.ResourceManager.GetString("203701", Resources.resourceCulture)??String.Empty;
				}
			}

			public static string TenantSerialLabel {
				get {
					return Resources.ResourceManager.GetString("204298", Resources.resourceCulture)??String.Empty;
				}
			}

			public static string CloseButton {
				get {
					return Resources.ResourceManager.GetString("231148", Resources.resourceCulture)??String.Empty;
				}
			}

			public static string UpdateButton {
				get {
					return Resources.ResourceManager.GetString("70123", Resources.resourceCulture)??String.Empty;
				}
			}

			/// <summary>
			///   Defines the class for Master View in Diagnostics tap(203881)
			/// </summary>
			public static class Diagnostic {
				/// <summary>
				///   Looks up a localized string similar to Send diagnostics (54203881).
				/// </summary>
				public static string SendDiagnosticsButton {
					get {
						return Resources.ResourceManager.GetString("203885", Resources.resourceCulture)??String.Empty;
					}
				}

				/// <summary>
				///   Looks up a localized string similar to Save logs (54203881).
				/// </summary>
				public static string SaveLogButton {
					get {
						return Resources.ResourceManager.GetString("231149", Resources.resourceCulture)??String.Empty;
					}
				}

				/// <summary>
				///   Looks up a localized string similar to Cancel (54203881).
				/// </summary>
				public static string CancelButton {
					get {
						return Resources.ResourceManager.GetString("40259", Resources.resourceCulture)??String.Empty;
					}
				}

				/// <summary>
				///   Looks up a localized string similar to Select folder (054203881h).
				/// </summary>
				public static string SelectOtherFolderButton {
					get {
						return Resources.ResourceManager.GetString("203895", Resources.resourceCulture)??String.Empty;
					}
				}

				public static string SendDiagnosticsTitle {
                    get {
                        return Resources.ResourceManager.GetString("203888", Resources.resourceCulture)??String.Empty;
                    }
                }
                public static string SendDiagnosticsMessage {
                    get {
                        return Resources.ResourceManager.GetString("203886", Resources.resourceCulture)??String.Empty;
                    }
                }
                public static string SendDiagnosticsErrorTitle {
                    get {
                        return Resources.ResourceManager.GetString("203889", Resources.resourceCulture)??String.Empty;
                    }
                }
                public static string SendDiagnosticsErrorMessage {
                    get {
                        return Resources.ResourceManager.GetString("203887", Resources.resourceCulture)??String.Empty;
                    }
                }
                public static string SaveDiagnosticsErrorTitle
                {
                    get
                    {
                        return Resources.ResourceManager.GetString("203893", Resources.resourceCulture) ?? String.Empty;
                    }
                }
                public static string SaveDiagnosticsErrorMessage
                {
                    get
                    {
                        return Resources.ResourceManager.GetString("203894", Resources.resourceCulture) ?? String.Empty;
                    }
                }
                public static string AlertMessageText {
                    get {
                        return Resources.ResourceManager.GetString("231153", Resources.resourceCulture)??String.Empty;
                    }
                }
                public static string AlertInformativeText {
                    get {
                        return Resources.ResourceManager.GetString("231154", Resources.resourceCulture)??String.Empty;
                    }
                }
                public static string SavePanelSaveButton {
					get {
						return Resources.ResourceManager.GetString("231155", Resources.resourceCulture)??String.Empty;
					}
				}				
			}

			/// <summary>
			///   Defines the class for Statusview item text
			/// </summary>
			public static class StatusItemText {
				/// <summary>
				///   Displayed when SmartClient is not connected.
				/// </summary>
				public static string NotConnected {
					get {
						return Resources.ResourceManager.GetString("231142", Resources.resourceCulture)??String.Empty;
					}
				}

				public static string Connecting {
					get {
						return Resources.ResourceManager.GetString("231275", Resources.resourceCulture)??String.Empty;
					}
				}

				public static string Connected {
					get {
						return Resources.ResourceManager.GetString("231143", Resources.resourceCulture)??String.Empty;
					}
				}
				
				/// <summary>
				///   Label for Smart Client's status in Emergency Mode
				/// </summary>
				public static string EmergencyModeUntil {
					get {
						return Resources.ResourceManager.GetString("231271", Resources.resourceCulture)??String.Empty;
					}
				}

				/// <summary>
				///   Displayed when SmartClient is trying to reconnect.
				/// </summary>
				public static string Reconnecting {
					get {
						return Resources.ResourceManager.GetString("231277", Resources.resourceCulture)??String.Empty;
					}
				}
	
				public static string ResettingLocation {
					get {
						return Resources.ResourceManager.GetString("231278", Resources.resourceCulture)??String.Empty;
					}
				}
			}
		}

		public static class ConfirmQuitSmartClient {
			public static string Title {
				get {
					return Resources.ResourceManager.GetString("231156", Resources.resourceCulture)??String.Empty;
				}
			}

			public static string Message {
				get {
					return Resources.ResourceManager.GetString("231157", Resources.resourceCulture)??String.Empty;
				}
			}
        }

		public static class IppStatusDialog {
			public static string Title {
				get {
					return Resources.ResourceManager.GetString("231161", Resources.resourceCulture)??String.Empty;
				}
			}

			public static string ConnectedServerLabel {
				get {
					return Resources.ResourceManager.GetString("231162", Resources.resourceCulture)??String.Empty;
				}
			}

			public static string CheckConnectionButton {
				get {
					return Resources.ResourceManager.GetString("231165", Resources.resourceCulture)??String.Empty;
				}
			}
        }

		public static class LocationSelectionDialog {
			/// <summary>
			///   Looks up a localized string similar to Location Selection.
			/// </summary>
			public static string Title {
				get {
					return Resources.ResourceManager.GetString("231167", Resources.resourceCulture)??String.Empty;
				}
			}
		}
		
		public static class DeviceSelectionDialog {
			/// <summary>
			///   Looks up a localized string similar to Device Selection.
			/// </summary>
			public static string Title {
				get {
					return Resources.ResourceManager.GetString("231167", Resources.resourceCulture)??String.Empty;
				}
			}

			public static class ButtonLabel {
				/// <summary>
				///   Looks up a localized string similar to Ok.
				/// </summary>
				public static string OK {
					get {
						return Resources.ResourceManager.GetString("231150", Resources.resourceCulture)??String.Empty;
					}
				}
				
				/// <summary>
				///   Looks up a localized string similar to Submit as Secure Print
				/// </summary>
				public static string SubmitAsSecurePrint {
					get {
						return Resources.ResourceManager.GetString("52788", Resources.resourceCulture)??String.Empty;
					}
				}

				/// <summary>
				///   Looks up a localized string similar to Try again.
				/// </summary>
				public static string Retry {
					get {
						return Resources.ResourceManager.GetString("201891", Resources.resourceCulture)??String.Empty;
					}
				}

				/// <summary>
				///   Looks up a localized string similar to Cancel.
				/// </summary>
				public static string Cancel {
					get {
						return Resources.ResourceManager.GetString("40259", Resources.resourceCulture)??String.Empty;
					}
				}

				/// <summary>
				///   Looks up a localized string similar to Print Job.
				/// </summary>
				public static string PrintJob {
					get {
						return Resources.ResourceManager.GetString("52714", Resources.resourceCulture)??String.Empty;
					}
				}

				/// <summary>
				///   Looks up a localized string similar to Back.
				/// </summary>
				public static string Back {
					get {
						return Resources.ResourceManager.GetString("52713", Resources.resourceCulture)??String.Empty;
					}
				}

				/// <summary>
				///   Label for button in the PrintCancelledDialog
				/// </summary>
				public static string SendToDevice {
					get {
						return Resources.ResourceManager.GetString("90078", Resources.resourceCulture)??String.Empty;
					}
				}

				/// <summary>
				///   Label for button in the PrintCancelledDialog
				/// </summary>
				public static string KeepWaiting {
					get {
						return Resources.ResourceManager.GetString("90079", Resources.resourceCulture)??String.Empty;
					}
				}

				/// <summary>
				///   Button label for printing in ZeroTrustPrintDialog
				/// </summary>
				public static string Print {
					get {
						return Resources.ResourceManager.GetString("52756", Resources.resourceCulture)??String.Empty;
					}
				}

				/// <summary>
				///   Button label for cancelling the print in ZeroTrustPrintDialog
				/// </summary>
				public static string CancelPrint {
					get {
						return Resources.ResourceManager.GetString("52757", Resources.resourceCulture)??String.Empty;
					}
				}			
			}

			public static class Content {
				/// <summary>
				///   Looks up a localized string similar to Select a device.
				/// </summary>
				public static string LastUsedPrinter {
					get {
						return Resources.ResourceManager.GetString("52730", Resources.resourceCulture)??String.Empty;
					}
				}
				/// <summary>
				///   Looks up a localized string similar to Remember my choice.
				/// </summary>
				public static string RememberChoice {
					get {
						return Resources.ResourceManager.GetString("52732", Resources.resourceCulture)??String.Empty;
					}
				}
				/// <summary>
				///   Looks up a localized string similar to Never.
				/// </summary>
				public static string OptionNever {
					get {
						return Resources.ResourceManager.GetString("1870", Resources.resourceCulture)??String.Empty;
					}
				}

				/// <summary>
				///   Looks up a localized string similar to 1 minute.
				/// </summary>
				public static string Option1Minute {
					get {
						return Resources.ResourceManager.GetString("52738", Resources.resourceCulture)??String.Empty;
					}
				}

				/// <summary>
				///   Looks up a localized string similar to 5 minutes.
				/// </summary>
				public static string Option5Minutes {
					get {
						return Resources.ResourceManager.GetString("52739", Resources.resourceCulture)??String.Empty;
					}
				}

				/// <summary>
				///   Looks up a localized string similar to 15 minutes.
				/// </summary>
				public static string Option15Minutes {
					get {
						return Resources.ResourceManager.GetString("52733", Resources.resourceCulture)??String.Empty;
					}
				}

				/// <summary>
				///   Looks up a localized string similar to 30 minutes.
				/// </summary>
				public static string Option30Minutes {
					get {
						return Resources.ResourceManager.GetString("52734", Resources.resourceCulture)??String.Empty;
					}
				}

				/// <summary>
				///   Looks up a localized string similar to 1 hour.
				/// </summary>
				public static string Option60Minutes {
					get {
						return Resources.ResourceManager.GetString("52735", Resources.resourceCulture)??String.Empty;
					}
				}
				/// <summary>
				///   Looks up a localized string similar to 4 hours.
				/// </summary>
				public static string Option4Hours {
					get {
						return Resources.ResourceManager.GetString("52740", Resources.resourceCulture)??String.Empty;
					}
				}
				/// <summary>
				///   Looks up a localized string similar to 12 hours.
				/// </summary>
				public static string Option12Hours {
					get {
						return Resources.ResourceManager.GetString("52741", Resources.resourceCulture)??String.Empty;
					}
				}
				/// <summary>
				///   Looks up a localized string similar to Allow release at printer.
				/// </summary>
				public static string SecurePrintOptionTitle {
					get {
						return Resources.ResourceManager.GetString("52729", Resources.resourceCulture)??String.Empty;
					}
				}
				/// <summary>
				///   Looks up a localized string similar to Allow job release at printer for:.
				/// </summary>
				public static string SecurePrintOptionDescription {
					get {
						return Resources.ResourceManager.GetString("52731", Resources.resourceCulture)??String.Empty;
					}
				}
            }

			public static class Messages {
				public static class SelectPrinter {
					/// <summary>
					///   Looks up a localized string similar to Select a printer to send this print job to.
					/// </summary>
					public static string Text {
						get {
							return Resources.ResourceManager.GetString("52724", Resources.resourceCulture)??String.Empty;
						}
					}
					/// <summary>
					///   Looks up a localized string similar to Select the printer to send this \{0\} to:.
					/// </summary>
					public static string TextWithPlaceholder {
						get {
							return Resources.ResourceManager.GetString("52742", Resources.resourceCulture)??String.Empty;
						}
					}
				}

				public static class SelectedPrinterIsLocked {
					/// <summary>
					///   Looks up a localized string similar to Printer is locked.
					/// </summary>
					public static string Title {
						get {
							return Resources.ResourceManager.GetString("52753", Resources.resourceCulture)??String.Empty;
						}
					}
                }
                
                public static class SelectedPrinterDoesNotSupportFinishingOptions {
					public static string Title {
						get {
							return Resources.ResourceManager.GetString("231168", Resources.resourceCulture)??String.Empty;
						}
					}
                }

				public static class UnableToSendToUniflowOnline {
					/// <summary>
					///   Looks up a localized string similar to Cannot send print job.
					/// </summary>
					public static string Title {
						get {
							return Resources.ResourceManager.GetString("52723", Resources.resourceCulture)??String.Empty;
						}
					}
					/// <summary>
					///   Looks up a localized string similar to Cannot send the print job to your organization&apos;s online queue because &lt;p&gt;both your clients and servers lost connectivity with the cloud services and print jobs cannot be delivered to printers.&apos;&lt;p&gt;&lt;p&gt;Your IT Administrator has been notified..
					/// </summary>
					public static string Text {
						get {
							return Resources.ResourceManager.GetString("52751", Resources.resourceCulture)??String.Empty;
						}
					}
				}

				public static class PrinterCannotHoldDocument {
					/// <summary>
					///   Looks up a localized string similar to Printer too busy.
					/// </summary>
					public static string Title {
						get {
							return Resources.ResourceManager.GetString("52711", Resources.resourceCulture)??String.Empty;
						}
					}
					/// <summary>
					///   Looks up a localized string similar to The printer cannot hold any more print jobs. Your job will print as soon as the printer is available..
					/// </summary>
					public static string Text {
						get {
							return Resources.ResourceManager.GetString("52712", Resources.resourceCulture)??String.Empty;
						}
					}
				}

				public static class UnableToSendToPrinter {
					/// <summary>
					///   Looks up a localized string similar to Cannot send job to printer.
					/// </summary>
					public static string Title {
						get {
							return Resources.ResourceManager.GetString("52725", Resources.resourceCulture)??String.Empty;
						}
					}
					/// <summary>
					///   Looks up a localized string similar to Cannot send the print job to selected printer.&lt;p&gt;Please try again later or consult your administrator..
					/// </summary>
					public static string Text {
						get {
							return Resources.ResourceManager.GetString("52726", Resources.resourceCulture)??String.Empty;
						}
					}
					/// <summary>
					///   Looks up a localized string similar to Cannot send the \{0\} to the selected printer.&lt;p&gt;Please try again later or consult your administrator..
					/// </summary>
					public static string TextWithPlaceholder {
						get {
							return Resources.ResourceManager.GetString("52743", Resources.resourceCulture)??String.Empty;
						}
					}
				}

				public static class ConvertToSecurePrint {
					/// <summary>
					///   Looks up a localized string similar to Convert to secure print.
					/// </summary>
					public static string Title {
						get {
							return Resources.ResourceManager.GetString("52727", Resources.resourceCulture)??String.Empty;
						}
					}
					/// <summary>
					///   Looks up a localized string similar to Secure print is necessary to delegate the job release at the printer..
					/// </summary>
					public static string Text {
						get {
							return Resources.ResourceManager.GetString("52728", Resources.resourceCulture)??String.Empty;
						}
					}
				}
				
				/// <summary>
				///   Defines the class for ErrorDuringTransferDlg
				/// </summary>
				public static class ErrorDuringTransfer {
					/// <summary>
					///   Title of Dialog
					/// </summary>
					public static string Title {
						get {
							return Resources.ResourceManager.GetString("90021", Resources.resourceCulture)??String.Empty;
						}
					}
					/// <summary>
					///   Text of Dialog#
					/// </summary>
					public static string Text {
						get {
							return Resources.ResourceManager.GetString("90020", Resources.resourceCulture)??String.Empty;
						}
					}
				}

				public static class ZeroTrustServerNotReachable {
					/// <summary>
					///   Looks up a localized string similar to Cannot send print job.
					/// </summary>
					public static string Title {
						get {
							return Resources.ResourceManager.GetString("52749", Resources.resourceCulture)??String.Empty;
						}
					}
					/// <summary>
					///   Looks up a localized string similar to Cannot send the print job because the cloud services are not reachable. Please try again later, or print over the emergency mode..
					/// </summary>
					public static string Text {
						get {
							return Resources.ResourceManager.GetString("52750", Resources.resourceCulture)??String.Empty;
						}
					}
				}

                public static class UnableToProcessPrintJob
                {
                    /// <summary>
                    ///   Dialog title for UnableToProcessPrintJob dialog.
                    /// </summary>
                    public static string Title
                    {
                        get
                        {
                            return Resources.ResourceManager.GetString("52785", Resources.resourceCulture) ?? String.Empty;
                        }
                    }

                    /// <summary>
                    ///   Dialog message for UnableToProcessPrintJob dialog.
                    /// </summary>
                    public static string Text
                    {
                        get
                        {
                            return Resources.ResourceManager.GetString("52786", Resources.resourceCulture) ?? String.Empty;
                        }
                    }
                }

                /// <summary>
                /// Text of EmergencyPrinterUnreachable dialog
                /// </summary>
                public static class EmergencyPrinterUnreachable
                {
                    /// <summary>
                    ///   Dialog text for EmergencyPrinterUnreachable dialog.
                    /// </summary>
                    public static string Text
                    {
                        get
                        {
                            return Resources.ResourceManager.GetString("52787", Resources.resourceCulture) ?? String.Empty;
                        }
                    }
                }
                
                /// <summary>
                ///   Defines the class for SecurePrintJobDelayed dialog
                /// </summary>
                public class SecurePrintJobDelayed {
                    /// <summary>
                    ///   Text of the Delayed dialog
                    /// </summary>
	                public static string Text {
	                    get {
	                        return Resources.ResourceManager.GetString("90076", Resources.resourceCulture)??String.Empty;
	                    }
	                }

                    /// <summary>
                    ///   Link text of the Delayed dialog
                    /// </summary>
                    public static string LinkText {
                        get {
                            return Resources.ResourceManager.GetString("90077", Resources.resourceCulture)??String.Empty;
                        }
                    }
                }

                public static class UnableToApplyLocation {
					/// <summary>
					///   Looks up a localized string similar to Cannot send print job.
					/// </summary>
					public static string Title {
						get {
							return Resources.ResourceManager.GetString("52785", Resources.resourceCulture)??String.Empty;
						}
					}
					/// <summary>
					///   Looks up a localized string similar to \{0\} is not configured.
					/// </summary>
					public static string Text {
						get {
							return Resources.ResourceManager.GetString("52789", Resources.resourceCulture)??String.Empty;
						}
					}
                }

                public class PublicPrint
                {
                    public class InputError
                    {
                        public static string Description
                        {
                            get
                            {
                                return Resources.ResourceManager.GetString("52758", Resources.resourceCulture) ?? string.Empty;
                            }
                        }

                        public static string ErrorMessage
                        {
                            get
                            {
                                return Resources.ResourceManager.GetString("52762", Resources.resourceCulture) ?? string.Empty;
                            }
                        }

                        public static string CreateAccount
                        {
                            get
                            {
                                return Resources.ResourceManager.GetString("52764", Resources.resourceCulture) ?? string.Empty;
                            }
                        }
                    }

                    public class SubmissionError
                    {
                        public static string PrintJobTooLarge
                        {
                            get
                            {
                                return Resources.ResourceManager.GetString("52766", Resources.resourceCulture) ?? string.Empty;
                            }
                        }

                        public static string UserNotLicensed
                        {
                            get
                            {
                                return Resources.ResourceManager.GetString("52765", Resources.resourceCulture) ?? string.Empty;
                            }
                        }

                        public static string SubmissionFailed
                        {
                            get
                            {
                                return Resources.ResourceManager.GetString("52763", Resources.resourceCulture) ?? string.Empty;
                            }
                        }
                    }

                    public static string InputElementSubject
                    {
                        get
                        {
                            return Resources.ResourceManager.GetString("52776", Resources.resourceCulture) ?? string.Empty;
                        }
                    }

                    public static string InputElementLabel
                    {
                        get
                        {
                            return Resources.ResourceManager.GetString("52759", Resources.resourceCulture) ?? string.Empty;
                        }
                    }

                    public static string InputElementHint
                    {
                        get
                        {
                            return Resources.ResourceManager.GetString("52777", Resources.resourceCulture) ?? string.Empty;
                        }
                    }

                    /// <summary>
                    /// Title for public print dialog.
                    /// </summary>
                    public static string Title
                    {
                        get
                        {
                            return Resources.ResourceManager.GetString("52721", Resources.resourceCulture) ?? string.Empty;
                        }
                    }
                }

                public class SubmissionComplete
                {
                    public static string Title
                    {
                        get
                        {
                            return Resources.ResourceManager.GetString("52760", Resources.resourceCulture) ?? string.Empty;
                        }
                    }

                    public static string Text
                    {
                        get
                        {
                            return Resources.ResourceManager.GetString("52761", Resources.resourceCulture) ?? string.Empty;
                        }
                    }
                }
            }
		}

		public static class UniFlowOnlineSubmissionService {

			/// <summary>
			///   Looks up a localized string similar to Submission failed.
			/// </summary>
			public static string Title {
				get {
					return Resources.ResourceManager.GetString("203708", Resources.resourceCulture)??String.Empty;
				}
			}

			/// <summary>
			///   Looks up a localized string similar to A server error occurred..
			/// </summary>
			public static string ServerError {
				get {
					return Resources.ResourceManager.GetString("203705", Resources.resourceCulture)??String.Empty;
				}
			}

			/// <summary>
			///   Looks up a localized string similar to Submission of the document timed out..
			/// </summary>
			public static string TimeoutError {
				get {
					return Resources.ResourceManager.GetString("203706", Resources.resourceCulture)??String.Empty;
				}
			}

			/// <summary>
			///   Looks up a localized string similar to Network error occurred..
			/// </summary>
			public static string NetworkError {
				get {
					return Resources.ResourceManager.GetString("203789", Resources.resourceCulture)??String.Empty;
				}
			}

			/// <summary>
			///   Looks up a localized string similar to A error on the Smart Client side occurred..
			/// </summary>
			public static string GenericError {
				get {
					return Resources.ResourceManager.GetString("203707", Resources.resourceCulture)??String.Empty;
				}
			}

			/// <summary>
			///   Looks up a localized string similar to Cannot submit print jobs because the configuration is incomplete. Please contact your IT Administrator..
			/// </summary>
			public static string InvalidIppConfiguration {
				get {
					return Resources.ResourceManager.GetString("203764", Resources.resourceCulture)??String.Empty;
				}
			}

			/// <summary>
			///   Looks up a localized string similar to Cloud print error occurred..
			/// </summary>
			public static string PrintError {
				get {
					return Resources.ResourceManager.GetString("203882", Resources.resourceCulture)??String.Empty;
				}
			}

			/// <summary>
			///   Looks up a localized string similar to The print job was too large for cloud printing..
			/// </summary>
			public static string DocumentTooLargeError {
				get {
					return Resources.ResourceManager.GetString("203883", Resources.resourceCulture)??String.Empty;
				}
			}
		}

        public class StartupFailed
        {
            public static string Title
            {
                get
                {
                    return Resources.ResourceManager.GetString("205116", Resources.resourceCulture) ?? String.Empty;
                }
            }

            public static string Message
            {
                get
                {
                    return Resources.ResourceManager.GetString("205117", Resources.resourceCulture) ?? String.Empty;
                }
            }

            public static string SingleInstanceMessage
            {
                get
                {
                    return Resources.ResourceManager.GetString("231146", Resources.resourceCulture) ?? String.Empty;
                }
            }

            public static string DeletableConfigFileSpecificMessage {
                get {
                    return Resources.ResourceManager.GetString("205118", Resources.resourceCulture)??String.Empty;
                }
            }

            public static string NonDeletableConfigFileSpecificMessage {
                get {
                    return Resources.ResourceManager.GetString("205119", Resources.resourceCulture)??String.Empty;
                }
            }
        }

        /// <summary>
        /// Notifications to the user, i.e. Windows notifications
        /// </summary>
        public static class UserNotifications {


            /// <summary>
            /// Update Available
            /// </summary>
            public static class UpdateAvailable
            {
                public static string Title {
                    get {
                        return Resources.ResourceManager.GetString("52769", Resources.resourceCulture)??String.Empty;
                    }
                }

                public static string Body {
                    get {
                        return Resources.ResourceManager.GetString("52770", Resources.resourceCulture)??String.Empty;
                    }
                }

                public static string UpdateAction {
                    get {
                        return Resources.ResourceManager.GetString("52772", Resources.resourceCulture)??String.Empty;
                    }
                }

                public static string DismissAction {
                    get {
                        return Resources.ResourceManager.GetString("52773", Resources.resourceCulture)??String.Empty;
                    }
                }
            }

            /// <summary>
            /// Silent Update Available
            /// </summary>
            public static class SilentUpdateAvailable
            {

                /// <summary>
                ///   Notification body (Last Sentence)
                /// </summary>
                public static string Body
                {
                    get
                    {
                        return Resources.ResourceManager.GetString("52778", Resources.resourceCulture) ?? String.Empty;
                    }
                }

                /// <summary>
                /// Notification title.
                /// </summary>
                public static string Title
                {
                    get
                    {
                        return Resources.ResourceManager.GetString("52769", Resources.resourceCulture)??String.Empty;
                    }
                }

                public static string UpdateNowAction
                {
                    get
                    {
                        return Resources.ResourceManager.GetString("52779", Resources.resourceCulture) ?? String.Empty;
                    }
                }

                public static string DelayAction
                {
                    get
                    {
                        return Resources.ResourceManager.GetString("52780", Resources.resourceCulture) ?? String.Empty;
                    }
                }
            }

            public static class UpdateCompleted {
                public static string Body {
                    get {
                        return Resources.ResourceManager.GetString("52767", Resources.resourceCulture)??String.Empty;
                    }
                }

                public static string Title {
                    get {
                        return Resources.ResourceManager.GetString("52768", Resources.resourceCulture)??String.Empty;
                    }
                }
            }
        }
    }
}
