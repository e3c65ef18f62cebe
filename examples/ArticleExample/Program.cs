/*
 * Works in memory except for one temporary XML file: the heading goes out and back through that
 * file, both by path and by an open stream, and the second list item goes through a string of XML.
 */
using System;
using System.IO;
using MyLibraryBase.Model.Article;
using MyLibraryBase.Utils;

// Builds an article from a few blocks, trims it with CheckEmpty, reads its content text,
// and saves and loads a block with XmlSerializerBusiness in its file, stream and memory forms.
var article = new ArticleAllModel { Title = "Opening hours" };
var heading = new ArticleTextModel { Text = "Open every weekday", FontSize = 20 };
var list = new ArticleListModel();
list.Texts.Add(new ArticleTextModel { Text = "Mon-Fri 9:00-18:00" });
list.Texts.Add(new ArticleTextModel { Text = "Sat 10:00-14:00" });
var image = new ArticleImageModel { Text = "Front desk" };
article.Content.Add(heading);
article.Content.Add(list);
article.Content.Add(image);

Console.WriteLine($"Article \"{article.Title}\" with {article.Content.Count} blocks:");
// Line breaks inside a block's text are shown as " / ", so each block prints on one line.
foreach (var block in article.Content)
    Console.WriteLine($"  {block.ArticleType}: \"{block.GetContentText().TrimEnd().Replace(Environment.NewLine, " / ")}\"");

// CheckEmpty runs before any saving, so the serialized heading is its checked form.
foreach (var block in article.Content)
    block.CheckEmpty();
Console.WriteLine($"After CheckEmpty: heading size {heading.Size}, list type {list.ListType?.ToString() ?? "null"}, "
    + $"image path {image.LocalPath ?? "null"}, item font size {list.Texts[0].FontSize}");

var path = Path.Combine(Path.GetTempPath(), "article-example.xml");
XmlSerializerBusiness.Save(heading, path);
// Load fills the variable through ref, so it can start as null.
ArticleTextModel fromFile = null;
XmlSerializerBusiness.Load(ref fromFile, path);
Console.WriteLine($"Saved to {Path.GetFileName(path)} and loaded: \"{fromFile.Text}\" size {fromFile.FontSize}");

// FileMode.Open needs the file written by Save above to still exist.
using (var stream = new FileStream(path, FileMode.Open))
{
    ArticleTextModel fromStream = null;
    XmlSerializerBusiness.Load(ref fromStream, stream);
    Console.WriteLine($"Loaded from a stream: \"{fromStream.Text}\", stream still open: {stream.CanRead}");
}
// The file is deleted only after the using block has closed the stream.
File.Delete(path);

var xml = XmlSerializerBusiness.SaveMemory(list.Texts[1]);
ArticleTextModel fromMemory = null;
XmlSerializerBusiness.LoadMemory(ref fromMemory, xml);
Console.WriteLine($"In memory as {xml.Length} characters of XML, loaded back: \"{fromMemory.Text}\"");
