/*
 * Xunit tests for two helpers: Md5Helper hashing a temporary file to lowercase hex, and
 * SerializeHelper writing a Package to XML and reading it back, where empty input yields null.
 */
using System.IO;
using Karty_porozumění;
using Xunit;

namespace Tests
{
    public class Package
    {
        public string Name { get; set; }
        public int Count { get; set; }
    }

    public class HelperTests
    {
        [Fact]
        public void ImportedPackageIsNamedByLowercaseHexMd5OfItsContent()
        {
            string path = Path.GetTempFileName();
            // WriteAllText writes UTF-8 without a byte-order mark, so the file holds exactly the
            // three bytes whose MD5 is expected.
            File.WriteAllText(path, "abc");
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Md5Helper.ComputeHash(path));
            File.Delete(path);
        }

        [Fact]
        public void PackageInfoSurvivesXmlRoundTrip()
        {
            // The accented name checks that non-ASCII text survives the round trip.
            string xml = SerializeHelper.SeralizeObjectToXML(new Package { Name = "Andělé", Count = 22 });
            Package package = SerializeHelper.DeserializeXML<Package>(xml);
            Assert.Equal("Andělé", package.Name);
            Assert.Equal(22, package.Count);
        }

        [Fact]
        public void EmptyXmlGivesNull()
        {
            Assert.Null(SerializeHelper.DeserializeXML<Package>(""));
        }
    }
}
