using FuncLib.PublicService;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Core.Tests
{
    /// <summary>
    /// The SQL the number generator window sends, on the shipped data.
    /// </summary>
    public class MobileServiceTests
    {
        public MobileServiceTests()
        {
            TestEnvironment.ResetData();
        }

        [Fact]
        public void ACityQueryWithOneCarrierUntickedGivesOnlyThatPlaceAndTheOthers()
        {
            var rows = MobileService.MobileService.Query("select * from t_telnum where province='广东' and city='深圳' and telecom!='联通'").Rows.Cast<DataRow>().ToList();

            Assert.Equal(3, rows.Count);
            Assert.All(rows, r => Assert.Equal("深圳", r["city"]));
            Assert.Equal(new[] { "电信", "移动" }, rows.Select(r => (string)r["telecom"]).Distinct().OrderBy(t => t));
            Assert.All(rows, r => Assert.Matches("^1[0-9]{6}$", (string)r["num"]));
        }

        [Fact]
        public void TheRandomBranchCountsThenTakesOneRowAtAnOffset()
        {
            const string where = " WHERE telecom != '电信' AND province = '浙江'";
            int total = MobileService.MobileService.QueryCount("SELECT COUNT(*) FROM `t_telnum`" + where);
            Assert.Equal(5, total);

            var picked = Enumerable.Range(0, total)
                .Select(offset => MobileService.MobileService.Query("SELECT * FROM `t_telnum`" + where + " LIMIT " + offset + ",1").Rows.Cast<DataRow>().Single())
                .ToList();
            Assert.Equal(total, picked.Select(r => r["num"]).Distinct().Count());
            Assert.All(picked, r => Assert.Equal("浙江", r["province"]));
            Assert.DoesNotContain(picked, r => (string)r["telecom"] == "电信");
        }

        [Fact]
        public void EveryPlaceOfTheLocationFileHasSegmentsOfEveryCarrier()
        {
            var provinces = XDocument.Load(Path.Combine(PathService.ResPath, "Mobile", "location.xml")).Root.Elements("province").ToList();
            Assert.NotEmpty(provinces);
            int rows = 0;
            foreach (var province in provinces)
            {
                foreach (var city in province.Elements("item"))
                {
                    // The window's query for a chosen province and city with every carrier ticked.
                    var found = MobileService.MobileService.Query(string.Format("select * from t_telnum where province='{0}' and city='{1}'", (string)province.Attribute("name"), city.Value))
                        .Rows.Cast<DataRow>().ToList();
                    Assert.Equal(new[] { "电信", "移动", "联通" }.OrderBy(t => t), found.Select(r => (string)r["telecom"]).Distinct().OrderBy(t => t));
                    rows += found.Count;
                }
            }
            Assert.Equal(MobileService.MobileService.QueryCount("SELECT COUNT(*) FROM t_telnum"), rows);
        }
    }
}
