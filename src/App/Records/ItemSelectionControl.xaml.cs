using App.Records;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;


namespace App.Records
{
    public sealed partial class ItemSelectionControl
    {
        private ObservableCollection<ProbeResult> items;
        private CollectionView itemsView;
        private List<ChoiceItem> categories;
        private List<ChoiceItem> units;
        private readonly QueryService queries = new QueryService();
        private readonly DataHelper helper = new DataHelper();
        private bool defaultChecked = true;
        private readonly Localizer localizer = new Localizer((string)DataHelper.GetSharedValue(StringTable.Get(-598187655)));

        public ItemSelectionControl()
        {
            InitializeComponent();

            LoadOptions();
        }

        private void LoadOptions()
        {
            try
            {
                categories = queries.BuildSevenOptions();
                categoryBox.ItemsSource = categories;
                categoryBox.SelectedIndex = this.helper.FindItemIndex("LUPA PASSWORD", categories, MatchMode.Exact);

                typeBox.ItemsSource = queries.LoadFilteredItemsWithTitle("BACAVALIDREGISTRY", "EXEC", string.Empty, new List<QueryParameter>(), new string[] { "EXEC", "NAMAREGISTRY" }, this.localizer.Localize("ACTIVE"));
                typeBox.SelectedIndex = 0;

                units = queries.GetUnitOptions();
                sourceBox.ItemsSource = units;
                sourceBox.SelectedIndex = this.helper.FindItemIndex(queries.SaveEntry("CARIREGISTRY1", null, null, null), units, MatchMode.Exact);
            }
            catch
            {
                categories = new List<ChoiceItem>();
            }
        }

        private bool FilterItem(object item)
        {
            if (String.IsNullOrEmpty(searchBox.Text))
                return true;

            ProbeResult entry = item as ProbeResult;

            var matches = (entry.Name.IndexOf(searchBox.Text,
                StringComparison.OrdinalIgnoreCase) >= 0);

            entry.Checked = matches;

            return matches;
        }

        private void OnSelectAllClick(object sender, RoutedEventArgs e)
        {
            items = (ObservableCollection<ProbeResult>)this.Tag;

            CheckStateApplier.ApplyCheckState(this.itemList, this.items, CheckAction.SelectAll);
        }

        private void OnClearAllClick(object sender, RoutedEventArgs e)
        {
            items = (ObservableCollection<ProbeResult>)this.Tag;

            CheckStateApplier.ApplyCheckState(this.itemList, this.items, CheckAction.ClearAll);
        }

        private void OnInvertClick(object sender, RoutedEventArgs e)
        {
            items = (ObservableCollection<ProbeResult>)this.Tag;

            CheckStateApplier.ApplyCheckState(this.itemList, this.items, CheckAction.Invert);
        }

        public void ApplySelectionAction(CheckAction action)
        {
            items = (ObservableCollection<ProbeResult>)this.Tag;

            CheckStateApplier.ApplyCheckState(this.itemList, this.items, action);
        }

        private void OnSearchTextChanged(object sender, TextChangedEventArgs e)
        {
            items = (ObservableCollection<ProbeResult>)this.Tag;

            if ((this.itemsView == null))
            {

                this.itemsView = (CollectionView)CollectionViewSource.
                    GetDefaultView(this.itemList.ItemsSource);

                this.itemsView.Filter = FilterItem;
            }

            this.RefreshFilter();
        }

        public void RefreshFilter()
        {
            CollectionViewSource.GetDefaultView(this.itemList.ItemsSource).Refresh();
        }

        public void SetFilterMode(bool enabled)
        {
            this.defaultChecked = enabled;

            CheckStateApplier.ApplyCheckState(this.itemList, this.items, this.defaultChecked ? CheckAction.ClearAll : CheckAction.Invert);
        }

        public void ReloadItems()
        {
            if (this.typeBox.SelectedValue != null && this.categoryBox.SelectedValue != null)
            {
                string selected = (string)this.categoryBox.SelectedValue;
                CategoryKind kind;
                if (selected == string.Empty)
                {
                    kind = CategoryKind.All;
                }
                else if (selected == "ACNOSEG")
                {
                    kind = CategoryKind.Segment;
                }
                else if (selected == "ACTYPE")
                {
                    kind = CategoryKind.Type;
                }
                else if (selected == "ACCLS")
                {
                    kind = CategoryKind.Class;
                }
                else if (selected == "ACCTGRP1")
                {
                    kind = CategoryKind.Group;
                }
                else if (selected == "LUPA PASSWORD")
                {
                    kind = CategoryKind.Security;
                }
                else if (selected == "BACAVALIDFORM1")
                {
                    kind = CategoryKind.Form;
                }
                else
                {
                    kind = CategoryKind.Segment;
                }

                this.Tag = items =
                    queries.LoadTargetCollection(kind, (string)this.typeBox.SelectedValue,
                    defaultChecked);

                itemList.ItemsSource = items;

                itemsView = (CollectionView)CollectionViewSource.GetDefaultView(this.itemList.ItemsSource);

                this.itemsView.Filter = FilterItem;

                this.RefreshFilter();
            }
        }

        public void SelectCategory(string category)
        {
            categoryBox.SelectedIndex = this.helper.FindItemIndex(category, categories, MatchMode.Exact);
        }

        public ObservableCollection<ProbeResult> GetItems()
        {
            return items;
        }

        private void OnCategoryChanged(object sender, SelectionChangedEventArgs e)
        {
            this.ReloadItems();
        }

        private void OnTypeChanged(object sender, SelectionChangedEventArgs e)
        {
            this.ReloadItems();
        }

        private void OnSourceChanged(object sender, SelectionChangedEventArgs e)
        {
            queries.SaveEntry("CARIREGISTRY1", "PT_LIST", (string)this.sourceBox.SelectedValue, null);
        }
    }
}
