#pragma warning disable CS1591

namespace App.Records {
    using Shared;
    using System;
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Ink;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;
    
    
    /// <summary>
    /// TreeViewWindow
    /// </summary>
    public sealed class TreeViewWindow : App.Records.BaseWindow, System.Windows.Markup.IComponentConnector {
        
        private bool _contentLoaded;

        private MarkupTree markupTree;

        internal App.Records.TreeViewWindow ParentWindow; internal System.Windows.Controls.TreeView ItemTree; 

        public TreeViewWindow(Window owner, MarkupTree tree) {
            Owner = owner;
            markupTree = tree;
            InitializeComponent();
            Title = tree.GetFilePath() == string.Empty ? tree.GetTitle() : tree.GetFilePath() + StringTable.Get(-598194988) + tree.GetTitle();
            ItemTree.ItemsSource = tree.GetRootNodes();
        }
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [DebuggerNonUserCode()]
        [GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri(StringTable.Get(-598026560), System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        internal System.Delegate CreateEventDelegate(System.Type delegateType, string handler) {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.ParentWindow = ((App.Records.TreeViewWindow)(target));
            return;
            case 2:
            this.ItemTree = ((System.Windows.Controls.TreeView)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore CS1591
