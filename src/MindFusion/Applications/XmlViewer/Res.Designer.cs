namespace MindFusion.Applications.XmlViewer {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    internal class Res {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Res() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("MindFusion.Applications.XmlViewer.Res", typeof(Res).Assembly);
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
        ///   Looks up a localized string similar to XmlViewer.
        /// </summary>
        internal static string caption {
            get {
                return ResourceManager.GetString("caption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The license key could not be activated..
        /// </summary>
        internal static string msgActivationError {
            get {
                return ResourceManager.GetString("msgActivationError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The license key could not be activated.{0}{1}.
        /// </summary>
        internal static string msgGeneralActivationError {
            get {
                return ResourceManager.GetString("msgGeneralActivationError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The license key is not valid..
        /// </summary>
        internal static string msgInvalidLicenseKey {
            get {
                return ResourceManager.GetString("msgInvalidLicenseKey", resourceCulture);
            }
        }
    }
}
