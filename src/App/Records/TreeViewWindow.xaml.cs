/*
 * Shows a MarkupTree as a tree view in a window owned by the given window, titled from the tree's
 * file path and title.
 */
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
    public sealed partial class TreeViewWindow : App.Records.BaseWindow {

        private MarkupTree markupTree;

        public TreeViewWindow(Window owner, MarkupTree tree) {
            // Owner is set before InitializeComponent, and the tree is bound after it, because
            // ItemTree exists only once the XAML has loaded.
            Owner = owner;
            markupTree = tree;
            InitializeComponent();
            // With an empty file path, the title is just the tree title. Otherwise it is the path,
            // a separator and the title.
            Title = tree.GetFilePath() == string.Empty ? tree.GetTitle() : tree.GetFilePath() + StringTable.Get(-598194988) + tree.GetTitle();
            ItemTree.ItemsSource = tree.GetRootNodes();
        }
    }
}

#pragma warning restore CS1591
