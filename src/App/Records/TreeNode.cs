using System.Collections.Generic;

namespace App.Records
{
    /// <summary>
    /// کلاس برای نگهداری اطلاعات پوشه‌ها
    /// </summary>
    public sealed class TreeNode
    {
        #region - Property -
        private string name;
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }
        private string path;
        public string Path
        {
            get { return this.path; }
            set { this.path = value; }
        }
        private string label;
        public string ReadLabel()
        {
            return this.label;
        }
        public void WriteLabel(string b)
        {
            this.label = b;
        }
        private string hint;
        public string ReadHint()
        {
            return this.hint;
        }
        public void WriteHint(string b)
        {
            this.hint = b;
        }
        private string nodeValue;
        public string ReadValue()
        {
            return this.nodeValue;
        }
        public void WriteValue(string b)
        {
            this.nodeValue = b;
        }
        private bool isLeaf;
        public bool IsLeaf()
        {
            return this.isLeaf;
        }
        public void SetLeaf(bool b)
        {
            this.isLeaf = b;
        }
        private List<TreeNode> children;
        public List<TreeNode> Children
        {
            get { return this.children; }
            set { this.children = value; }
        }
        private List<TreeNode> parents;
        public List<TreeNode> Parents()
        {
            return this.parents;
        }
        public void SetParents(List<TreeNode> b)
        {
            this.parents = b;
        }
        #endregion

        #region - Defined -
        /// <summary>سازنده کلاس پوشه‌ها</summary>
        /// <param name="title">عنوان پوشه</param>
        /// <param name="date">تاریخ برای پوشه</param>
        /// <param name="time">زمان برای پوشه</param>
        /// <param name="path">مسیر پوشه</param>
        /// <param name="hasChild">تگ وزیت زیر پوشه</param>
        public TreeNode(string title, string date, string time, string path, string hasChild)
        {
            if (hasChild != null)
                this.WriteValue(hasChild);
            else
                this.WriteValue(null);
            this.Name = title;
            this.Path = path;
            this.WriteLabel(date);
            this.WriteHint(time);
            this.SetLeaf(false);
            this.Children = null;
            this.SetParents(null);
        }

        /// <summary>سازنده کلاس پوشه‌ها</summary>
        /// <param name="title">عنوان پوشه</param>
        /// <param name="date">تاریخ برای پوشه</param>
        /// <param name="time">زمان برای پوشه</param>
        /// <param name="path">مسیر پوشه</param>
        public TreeNode(string title, string date, string time, string path)
        {
            // اگر مسیر داده شده باشد
            if (path != null)
                this.WriteValue(path);
            else
                this.WriteValue(null);
            this.Name = title;
            this.Path = time;
            this.WriteLabel(date);
            this.WriteHint(null);
            this.SetLeaf(false);
            this.Children = null;
            this.SetParents(null);
        }

        /// <summary>سازنده کلاس پوشه‌ها</summary>
        /// <param name="title">عنوان پوشه</param>
        /// <param name="date">تاریخ برای پوشه</param>
        /// <param name="time">زمان برای پوشه</param>
        public TreeNode(string title, string date, string time)
        {
            if (time != null)
                this.WriteValue(time);
            else
                this.WriteValue(null);
            this.Name = title;
            this.Path = date;
            this.WriteLabel(null);
            this.WriteHint(null);
            this.SetLeaf(false);
            this.Children = null;
            this.SetParents(null);
        }

        /// <summary>سازنده کلاس پوشه‌ها</summary>
        /// <param name="title">عنوان پوشه</param>
        /// <param name="date">تاریخ برای پوشه</param>
        public TreeNode(string title, string date)
        {
            if (date != null)
                this.WriteValue(date);
            else
                this.WriteValue(null);
            this.Name = title;
            this.Path = null;
            this.WriteLabel(null);
            this.WriteHint(null);
            this.SetLeaf(true);
            this.Children = null;
            this.SetParents(null);
        }
        #endregion

        #region - Methods -
        public string GetName()
        {
            return this.Name;
        }
        public void SetName(string b)
        {
            this.Name = b;
        }
        public string SetHint(string b)
        {
            this.WriteHint(b);
            return b;
        }
        public string GetPath()
        {
            return this.Path;
        }
        public string GetModifiedTime()
        {
            CommonHelpers helpers = new CommonHelpers();
            var t = helpers.ParseDateString(this.Path);
            return helpers.FormatDateSlashed(t);
        }
        public string GetCreatedTime()
        {
            CommonHelpers helpers = new CommonHelpers();
            var t = helpers.ParseDateString(this.Path);
            return helpers.FormatDate(t);
        }
        public string GetAccessedTime()
        {
            CommonHelpers helpers = new CommonHelpers();
            var t = helpers.ParseDateString(this.Path);
            return helpers.FormatDateTimeFull(t);
        }
        public string GetValue()
        {
            return this.ReadValue();
        }
        public string GetLabel()
        {
            return this.ReadLabel();
        }
        public string GetHint()
        {
            return this.ReadHint();
        }
        public string SetPath(string title)
        {
            this.Path = title;
            return this.Path;
        }
        public bool CheckLeaf()
        {
            return this.IsLeaf();
        }

        public List<TreeNode> GetChildren()
        {
            return this.Children;
        }

        public void SetChildren(List<TreeNode> subFolders)
        {
            this.Children = subFolders;
        }


        public List<TreeNode> GetParents()
        {
            return this.Parents();
        }

        public void ReplaceParents(List<TreeNode> subFolders)
        {
            this.SetParents(subFolders);
        }
        #endregion
    }
}
