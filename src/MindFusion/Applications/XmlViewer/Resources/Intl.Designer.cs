namespace MindFusion.Applications.XmlViewer.Resources {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    internal class Intl {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Intl() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("MindFusion.Applications.XmlViewer.Resources.Intl", typeof(Intl).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Licensed to {0}. The key is activated on {1} computers, more than the {2} it allows..
        /// </summary>
        internal static string ActivatedOnMoreThanMax {
            get {
                return ResourceManager.GetString("ActivatedOnMoreThanMax", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Licensed to {0}. This computer is activated..
        /// </summary>
        internal static string ActivatedOnThisComputerWithKey {
            get {
                return ResourceManager.GetString("ActivatedOnThisComputerWithKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This copy is activated with a license key..
        /// </summary>
        internal static string ActivatedWithKey {
            get {
                return ResourceManager.GetString("ActivatedWithKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The activation status could not be read: {0}.
        /// </summary>
        internal static string FailedActivationStatus {
            get {
                return ResourceManager.GetString("FailedActivationStatus", resourceCulture);
            }
        }
    }
}
