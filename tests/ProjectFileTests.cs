/*
 * Checks that a project file in the XML shape XmlSerializer uses for ObservableCollection<Myd>
 * reads into two rows with their sort, ratio, time and path. The fixed text is read and checked,
 * then written back to a string and read again, and one assertion helper checks both passes.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Xml.Serialization;
using Xunit;
using 빛나플레이어;

namespace Player.Tests
{
    /// <summary>
    /// The .bndp project file that save, save as and open share: MainWindow writes and reads it
    /// with an XmlSerializer over ObservableCollection&lt;Myd&gt;.
    /// </summary>
    public class ProjectFileTests
    {
        /// <summary>
        /// Element names follow XmlSerializer's defaults for the collection and Myd's members; an
        /// element it does not recognise is skipped, leaving that member at its default and failing
        /// the assertions.
        /// </summary>
        private const string Bndp = @"<?xml version=""1.0"" encoding=""utf-8""?>
<ArrayOfMyd xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"">
  <Myd>
    <sort>이미지</sort>
    <ratio>유지</ratio>
    <time>5</time>
    <path>C:\광고\그림.png</path>
  </Myd>
  <Myd>
    <sort>동영상</sort>
    <ratio>채움</ratio>
    <time>3723</time>
    <path>C:\광고\영상.mp4</path>
  </Myd>
</ArrayOfMyd>";

        [Fact]
        public void SavedProjectOpensIntoTheSameRows()
        {
            var serializer = new XmlSerializer(typeof(ObservableCollection<Myd>));
            var rows = (ObservableCollection<Myd>)serializer.Deserialize(new StringReader(Bndp));
            AssertRows(rows);

            // The second pass reads the serializer's own output, so writing is checked as well as
            // reading.
            var written = new StringWriter();
            serializer.Serialize(written, rows);
            AssertRows((ObservableCollection<Myd>)serializer.Deserialize(new StringReader(written.ToString())));
        }

        private static void AssertRows(ObservableCollection<Myd> rows)
        {
            // Assert.Collection also fails unless there are exactly two rows in this order.
            Assert.Collection(rows,
                image =>
                {
                    Assert.Equal(("이미지", "유지", 5, @"C:\광고\그림.png"), (image.sort, image.ratio, image.time, image.path));
                },
                video =>
                {
                    Assert.Equal(("동영상", "채움", 3723, @"C:\광고\영상.mp4"), (video.sort, video.ratio, video.time, video.path));
                });
        }
    }
}
