/*
 * Checks that CheckEmpty on each article model sets default or empty values to null, and how
 * FontSize, Size and GetContentText depend on one another. Panels are expected to pass trimming on
 * to their children and to drop an empty Children list.
 */
using System;
using System.Collections.Generic;
using MyLibraryBase.Model.Article;
using Xunit;

namespace MyLibraryBase.Tests
{
    public class ArticleModelTests
    {
        [Fact]
        public void TextBlockTrimsDefaultsAndFallsBackTo16()
        {
            var text = new ArticleTextModel { Text = "a" };
            // After trimming, the block keeps only its text. FontSize still reads 16 when Size is
            // null.
            text.CheckEmpty();
            Assert.Null(text.Size);
            Assert.Null(text.Link);
            Assert.Null(text.Notes);
            Assert.Null(text.Button);
            Assert.Equal(16, text.FontSize);
            Assert.Equal("a", text.GetContentText());

            var big = new ArticleTextModel { FontSize = 24 };
            big.CheckEmpty();
            // FontSize 24 shows up as Size "24". When Size is set to the unparseable "large",
            // FontSize falls back to 16.
            Assert.Equal("24", big.Size);
            big.Size = "large";
            Assert.Equal(16, big.FontSize);
        }

        [Fact]
        public void ListJoinsItemsAndTrimsThem()
        {
            var list = new ArticleListModel();
            list.Texts.Add(new ArticleTextModel { Text = "a", Link = "" });
            list.Texts.Add(new ArticleTextModel { Text = "b" });
            // Each item's text is followed by a newline, the last one included. The empty Link on
            // the first item becomes null after CheckEmpty.
            Assert.Equal("a" + Environment.NewLine + "b" + Environment.NewLine, list.GetContentText());
            list.CheckEmpty();
            Assert.Null(list.ListType);
            Assert.Null(list.Texts[0].Link);

            var empty = new ArticleListModel();
            empty.CheckEmpty();
            Assert.Null(empty.Texts);
        }

        [Fact]
        public void FileAndImageBlocksDropDefaults()
        {
            var file = new ArticleFileModel { Text = "doc.pdf" };
            file.CheckEmpty();
            Assert.Equal("doc.pdf", file.Text);
            Assert.Null(file.Include);

            var image = new ArticleImageModel { Square = 1 };
            image.CheckEmpty();
            Assert.Null(image.Text);
            Assert.Null(image.LocalPath);
            Assert.Equal(1, image.Square);
            Assert.Null(image.Corner);
            Assert.Equal("", image.GetContentText());
        }

        [Fact]
        public void PanelsTrimTheirChildrenOrDropAnEmptyList()
        {
            var child = new ArticleTextModel();
            var panels = new List<BaseArticleModel>
            {
                new ArticleGridPanelModel { Children = { child } },
                new ArticleStackPanelModel(),
                new ArticleFoldPanelModel(),
            };
            // Trimming the grid panel also trims its child. The stack and fold panels, which have
            // no children, drop their lists. The fold panel's own Text is expected to still have
            // Size "16".
            foreach (var panel in panels) panel.CheckEmpty();
            Assert.Null(child.Size);
            Assert.Null(((ArticleStackPanelModel)panels[1]).Children);
            var fold = (ArticleFoldPanelModel)panels[2];
            Assert.Null(fold.Children);
            Assert.Equal("16", fold.Text.Size);
        }
    }
}
