namespace WelmeLio.Internal.Descriptor.Properties {
    /// <summary>
    ///   アプリケーションを型指定して参照したりその他の作業に使用する、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder というクラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションを指定して
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("WelmeLio.Internal.Descriptor.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   すべてについて、現在のスレッドの CurrentUICulture プロパティをオーバーライドします
        ///   現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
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
        ///   typeof(WelmeLio.Internal.Descriptor.Properties.Resources).Assembly から検索されたユーザー用にカスタマイズされたリソースを検索します (.resources ファイルに保管されています)。
        /// </summary>
        internal static global::System.Drawing.Bitmap MSG_FEEDBACK {
            get {
                object obj = ResourceManager.GetObject("MSG_FEEDBACK", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   typeof(WelmeLio.Internal.Descriptor.Properties.Resources).Assembly から検索されたユーザー用にカスタマイズされたリソースを検索します (.resources ファイルに保管されています)。
        /// </summary>
        internal static global::System.Drawing.Bitmap MSG_PROEVAL {
            get {
                object obj = ResourceManager.GetObject("MSG_PROEVAL", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   typeof(WelmeLio.Internal.Descriptor.Properties.Resources).Assembly から検索されたユーザー用にカスタマイズされたリソースを検索します (.resources ファイルに保管されています)。
        /// </summary>
        internal static global::System.Drawing.Bitmap PROD_DATA_CLNR {
            get {
                object obj = ResourceManager.GetObject("PROD_DATA_CLNR", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   typeof(WelmeLio.Internal.Descriptor.Properties.Resources).Assembly から検索されたユーザー用にカスタマイズされたリソースを検索します (.resources ファイルに保管されています)。
        /// </summary>
        internal static global::System.Drawing.Bitmap PROD_DATA_EDIT {
            get {
                object obj = ResourceManager.GetObject("PROD_DATA_EDIT", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   typeof(WelmeLio.Internal.Descriptor.Properties.Resources).Assembly から検索されたユーザー用にカスタマイズされたリソースを検索します (.resources ファイルに保管されています)。
        /// </summary>
        internal static global::System.Drawing.Bitmap PROD_DATA_PLUS {
            get {
                object obj = ResourceManager.GetObject("PROD_DATA_PLUS", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   typeof(WelmeLio.Internal.Descriptor.Properties.Resources).Assembly から検索されたユーザー用にカスタマイズされたリソースを検索します (.resources ファイルに保管されています)。
        /// </summary>
        internal static global::System.Drawing.Bitmap PROD_DATA_TOOL {
            get {
                object obj = ResourceManager.GetObject("PROD_DATA_TOOL", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   typeof(WelmeLio.Internal.Descriptor.Properties.Resources).Assembly から検索されたユーザー用にカスタマイズされたリソースを検索します (.resources ファイルに保管されています)。
        /// </summary>
        internal static global::System.Drawing.Bitmap PROD_EDITR {
            get {
                object obj = ResourceManager.GetObject("PROD_EDITR", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   typeof(WelmeLio.Internal.Descriptor.Properties.Resources).Assembly から検索されたユーザー用にカスタマイズされたリソースを検索します (.resources ファイルに保管されています)。
        /// </summary>
        internal static global::System.Drawing.Bitmap PROD_HTML_CLNR {
            get {
                object obj = ResourceManager.GetObject("PROD_HTML_CLNR", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   typeof(WelmeLio.Internal.Descriptor.Properties.Resources).Assembly から検索されたユーザー用にカスタマイズされたリソースを検索します (.resources ファイルに保管されています)。
        /// </summary>
        internal static global::System.Drawing.Bitmap PROD_LINKR {
            get {
                object obj = ResourceManager.GetObject("PROD_LINKR", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   typeof(WelmeLio.Internal.Descriptor.Properties.Resources).Assembly から検索されたユーザー用にカスタマイズされたリソースを検索します (.resources ファイルに保管されています)。
        /// </summary>
        internal static global::System.Drawing.Bitmap PROD_RENAM {
            get {
                object obj = ResourceManager.GetObject("PROD_RENAM", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   typeof(WelmeLio.Internal.Descriptor.Properties.Resources).Assembly から検索されたユーザー用にカスタマイズされたリソースを検索します (.resources ファイルに保管されています)。
        /// </summary>
        internal static global::System.Drawing.Bitmap PROD_UTIL_LIC {
            get {
                object obj = ResourceManager.GetObject("PROD_UTIL_LIC", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   typeof(WelmeLio.Internal.Descriptor.Properties.Resources).Assembly から検索されたユーザー用にカスタマイズされたリソースを検索します (.resources ファイルに保管されています)。
        /// </summary>
        internal static global::System.Drawing.Bitmap PROD_VF_SCPTED {
            get {
                object obj = ResourceManager.GetObject("PROD_VF_SCPTED", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
    }
}
