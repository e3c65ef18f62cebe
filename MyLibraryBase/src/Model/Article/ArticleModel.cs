/*
 * Defines the serializable data model of an article. An ArticleAllModel holds page settings and an
 * ordered list of content blocks, and each block is a BaseArticleModel subclass whose constructor
 * sets a string type tag matching a name in ArticleTypeEnum. Panel blocks nest further blocks in
 * Children, so an article forms a tree. CheckEmpty walks that tree and replaces values still at
 * their defaults with null. GetContentText pulls plain text out of the blocks that override it.
 * Several block kinds inherit from the text or list block and so share its fields, cleanup and
 * text extraction.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
 
namespace MyLibraryBase.Model.Article
{
    /// <summary>
    /// Block kinds; the string tags set by the constructors below use these member names, e.g.
    /// ArticleImageModel sets "Image".
    /// </summary>
    [Serializable]
    public enum ArticleTypeEnum
    {
        Text,
        Image,
        List,
        Table,
        Quote,
        Code,
        Web,
        Figure,
        ProgressBar,
        File,
        Todo,
        Database,
        Password,
        StackPanel,
        GridPanel,
        FoldPanel,
        Chart,
        ChartPie
    }

    [Serializable]
    public class ArticleAllModel
    {
        public string Title { get; set; }
        public int CatalogueFirst { get; set; }
        public int CatalogueSecond { get; set; }
        public bool IsFullScreen { get; set; }
        public string Area { get; set; } = "";
        public string Style { get; set; } = "";
        public Dictionary<string, string> Parameters { get; set; } = new Dictionary<string, string>();
        /// <summary>
        /// Top-level blocks in display order, typed as the base class, so each entry's concrete
        /// kind is known only from its runtime type and its type tag.
        /// </summary>
        public List<BaseArticleModel> Content { get; set; } = new List<BaseArticleModel>();
    }

    [Serializable]
    public class BaseArticleModel
    {
        /// <summary>
        /// Written under the JSON key "type". For a subclass of a subclass, the base constructor
        /// sets its tag first and the derived constructor then overwrites it, e.g. a password block
        /// ends up "Password", not "Text".
        /// </summary>
        [JsonProperty("type")]
        public string ArticleType { get; set; }
        public string Margin { get; set; }
        public int? Width { get; set; }
        public int? Height { get; set; }
        public int? Align { get; set; }
        /// <summary>
        /// The base version does nothing; overrides null out default values, and container blocks
        /// recurse into their children.
        /// </summary>
        public virtual void CheckEmpty()
        {
        }
        public string Background { get; set; }
        /// <summary>
        /// Blocks without an override, such as images, tables and charts, yield an empty string.
        /// </summary>
        public virtual string GetContentText()
        {
            return "";
        }
    }

    [Serializable]
    public class ArticleTextModel : BaseArticleModel, IComparable<ArticleTextModel>
    {
        public string Text { get; set; } = "";
        public string Size = "16";
        public string Style { get; set; } = "";
        public string Link { get; set; } = "";
        public int? Notes { get; set; } = 0;
        public int? Multiline { get; set; } = 0;
        public bool? Button { get; set; } = false;
        public ArticleTextModel()
        {
            ArticleType = "Text";
        }

        /// <summary>
        /// Excluded from JSON, so only the Size string is written. The getter parses Size and falls
        /// back to 16, e.g. "20" gives 20, "abc" gives 16, and a Size already nulled by CheckEmpty
        /// also gives 16.
        /// </summary>
        [JsonIgnore]
        public int FontSize
        {
            get
            {
                var flag = int.TryParse(Size, out var result);
                if (flag) return result;
                else return 16;
            }
            set => Size = (value.ToString()) ?? "";
        }

        public override void CheckEmpty()
        {
            if (string.IsNullOrEmpty(Link)) Link = null;
            if (string.IsNullOrEmpty(Style)) Style = null;
            if (Size.Equals("16")) Size = null;
            if (Notes == 0) Notes = null;
            if (Multiline == 0) Multiline = null;
            if (Button == false) Button = null;
        }

        public int CompareTo(ArticleTextModel other)
        {
            if (!Text.Equals(other.Text)) return 1;
            else return 0;
        }

        public override string GetContentText()
        {
            return Text;
        }
    }

    [Serializable]
    public class ArticleGridPanelModel : BaseArticleModel
    {
        public int? ColumnCount { get; set; } = 4;
        public List<BaseArticleModel> Children { get; set; } = new List<BaseArticleModel>();
        public ArticleGridPanelModel()
        {
            ArticleType = "GridPanel";
        }
        /// <summary>
        /// An empty Children list becomes null; otherwise each child cleans itself, recursing
        /// through nested panels. ColumnCount is left as is.
        /// </summary>
        public override void CheckEmpty()
        {
            if (Children.Count == 0) Children = null;
            else foreach (var item in Children)
                {
                    item.CheckEmpty();
                }
        }
    }

    [Serializable]
    public class ArticleFoldPanelModel : BaseArticleModel
    {
        public ArticleTextModel Text { get; set; } = new ArticleTextModel();
        public List<BaseArticleModel> Children { get; set; } = new List<BaseArticleModel>();
        public ArticleFoldPanelModel()
        {
            ArticleType = "FoldPanel";
        }
        public bool IsFold { get; set; }
        /// <summary>
        /// Follows the grid panel's rule, but the Text header block is not visited, so its default
        /// values remain.
        /// </summary>
        public override void CheckEmpty()
        {
            if (Children.Count == 0) Children = null;
            else foreach (var item in Children)
                {
                    item.CheckEmpty();
                }
        }
    }

    [Serializable]
    public class ArticleFigureModel : BaseArticleModel
    {
        public string BackgroundColor { get; set; } = "#6A6D76";
        public ArticleFigureModel()
        {
            ArticleType = "Figure";
        }
    }

    [Serializable]
    public class ArticleChartModel : BaseArticleModel
    {
        public List<string> Data { get; set; } = new List<string>();
        public List<string> TypeData { get; set; } = new List<string>();
        public ArticleChartModel()
        {
            ArticleType = "Chart";
        }
        public int Type { get; set; }
        public bool IsMinLimit { get; set; }
        
    }

    [Serializable]
    public class ArticleDatabaseModel : BaseArticleModel
    {
        public string TableName { get; set; } = "";
        public List<List<string>> Texts { get; set; } = new List<List<string>>();
        public List<string> ShowField { get; set; } = new List<string>();
        public string SortField { get; set; } = "";
        public string SortType { get; set; } = "";
        public int Limit { get; set; } = -1;
        public bool ShowTitle { get; set; } = true;
        public ArticleDatabaseModel()
        {
            ArticleType = "Database";
        }
    }

    [Serializable]
    public class ArticleFileModel : BaseArticleModel
    {
        public string Text { get; set; } = "";
        public int? Include { get; set; } = 0;
        public ArticleFileModel()
        {
            ArticleType = "File";
        }
        public override void CheckEmpty()
        {
            if (string.IsNullOrEmpty(Text)) Text = null;
            if (Include == 0) Include = null;
        }
    }

    [Serializable]
    public class ArticleImageModel : BaseArticleModel
    {
        public string Text { get; set; } = "";
        public string LocalPath { get; set; } = "";
        public int? Square { get; set; } = 0;
        public int? Corner { get; set; } = 0;
        public int? PercentageWidth { get; set; } = 0;
        public ArticleImageModel()
        {
            ArticleType = "Image";
        }
        /// <summary>
        /// Empty strings and zero options become null; the base Margin, Width, Height, Align and
        /// Background are left alone here, as in every other override.
        /// </summary>
        public override void CheckEmpty()
        {
            if (string.IsNullOrEmpty(Text)) Text = null;
            if (string.IsNullOrEmpty(LocalPath)) LocalPath = null;
            if (Square == 0) Square = null;
            if (Corner == 0) Corner = null;
            if (PercentageWidth == 0) PercentageWidth = null;
        }
    }

    [Serializable]
    public class ArticleListModel : BaseArticleModel
    {
        public List<ArticleTextModel> Texts { get; set; } = new List<ArticleTextModel>();
        public int? ListType { get; set; } = 0;
        public ArticleListModel()
        {
            ArticleType = "List";
        }
        /// <summary>
        /// With no items, Texts becomes null; otherwise each item is cleaned. ListType 0 is nulled
        /// whatever the item count. Progress bar blocks inherit this.
        /// </summary>
        public override void CheckEmpty()
        {
            if (Texts.Count == 0) Texts = null;
            else foreach (var item in Texts)
                {
                    item.CheckEmpty();
                }
            if (ListType == 0) ListType = null;
        }
        /// <summary>
        /// Each item's text is followed by a newline, e.g. items "a" and "b" give "a", newline,
        /// "b", newline.
        /// </summary>
        public override string GetContentText()
        {
            StringBuilder result = new StringBuilder();
            foreach (ArticleTextModel item in Texts)
            {
                result.Append(item.Text).Append(Environment.NewLine);
            }
            return result.ToString();
        }
    }

    [Serializable]
    public class ArticlePasswordModel : ArticleTextModel
    {
        public ArticlePasswordModel()
        {
            ArticleType = "Password";
        }
    }

    /// <summary>
    /// Reuses the list block's items, cleanup and text extraction; SelectedIndex is an extra int
    /// that CheckEmpty does not touch.
    /// </summary>
    [Serializable]
    public class ArticleProgressBarModel : ArticleListModel
    {
        public ArticleProgressBarModel()
        {
            ArticleType = "ProgressBar";
        }
        public int SelectedIndex { get; set; }
    }

    [Serializable]
    public class ArticleQuoteModel : BaseArticleModel
    {
        /// <summary>
        /// CheckEmpty is not overridden, so neither this nested text block nor Author is cleaned.
        /// </summary>
        public ArticleTextModel Text { get; set; } = new ArticleTextModel();
        public string Author { get; set; } = "";
        public ArticleQuoteModel()
        {
            ArticleType = "Quote";
        }
        public string Link { get; set; }
    }

    [Serializable]
    public class ArticleStackPanelModel : BaseArticleModel
    {
        public List<BaseArticleModel> Children { get; set; } = new List<BaseArticleModel>();
        public ArticleStackPanelModel()
        {
            ArticleType = "StackPanel";
        }
        public override void CheckEmpty()
        {
            if (Children.Count == 0) Children = null;
            else foreach (var item in Children)
                {
                    item.CheckEmpty();
                }
        }
    }

    [Serializable]
    public class ArticleTableModel : BaseArticleModel
    {
        public List<List<string>> Texts { get; set; } = new List<List<string>>();
        public string Code { get; set; } = "";
        public ArticleTableModel()
        {
            ArticleType = "Table";
        }
    }

    [Serializable]
    public class ArticleCodeModel : BaseArticleModel
    {
        public string Text { get; set; } = "";

        public ArticleCodeModel()
        {
            ArticleType = "Code";
        }
        /// <summary>
        /// Returns the raw code text; IsCustom has no effect on it.
        /// </summary>
        public override string GetContentText()
        {
            return Text;
        }
        public bool IsCustom { get; set; }
    }

    /// <summary>
    /// Adds only IsCheck to the text block; the inherited CheckEmpty leaves it alone.
    /// </summary>
    [Serializable]
    public class ArticleTodoModel : ArticleTextModel
    {
        public ArticleTodoModel()
        {
            ArticleType = "Todo";
        }
        public bool IsCheck { get; set; }
    }

    [Serializable]
    public class ArticleWebModel : ArticleTextModel
    {
        public ArticleWebModel()
        {
            ArticleType = "Web";
        }
    }
}
