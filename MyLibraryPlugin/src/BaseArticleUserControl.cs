/*
 * Defines a WPF UserControl base type that can only be constructed by passing an article model.
 */
using MyLibraryBase.Model.Article;
using System.Windows.Controls;

namespace MyLibraryPlugin
{
    public class BaseArticleUserControl : UserControl
    {
        public BaseArticleUserControl(ArticleAllModel articleAllModel)
        {
        }
    }
}
