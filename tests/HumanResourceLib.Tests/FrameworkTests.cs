using System.Collections;
using System.Linq;
using System.Web.UI.WebControls;
using COSystemLib.Base;
using HumanResourceLib.Assess;
using StandIn;
using Xunit;

namespace HumanResourceLib.Tests
{
    public class FrameworkTests : Page
    {
        [Fact]
        public void PostsReachTheServerAndFailuresBecomeTheAnswersCallersCheck()
        {
            // Declared outside the using block so the same address can be posted to again after
            // the server is disposed and nothing listens there.
            string deadUrl;
            using (HttpStandIn server = new HttpStandIn())
            {
                server.Answer("/bpm/data", "{\"status\":\"success\"}");

                Assert.Equal("{\"status\":\"success\"}", DoHttpPost.DoPostJson("{\"a\":1}", server.BaseUrl + "/bpm/data"));
                // Both posting paths must pass the raw response body through unchanged, and
                // PostHttpReturnCode reports a completed post as code 100.
                ReturnCode rc = new DoHttpPost().PostHttpReturnCode(server.BaseUrl + "/bpm/data", "{\"b\":2}", "application/json;charset=utf-8", 5000);
                Assert.Equal(100, rc.Code);
                Assert.Equal("{\"status\":\"success\"}", rc.ReturnData);
                Assert.Equal(new[] { "{\"a\":1}", "{\"b\":2}" }, server.Requests.Select(r => r.Body));
                Assert.All(server.Requests, r => Assert.Equal("POST", r.Method));
                deadUrl = server.BaseUrl + "/bpm/data";
            }

            // Once the server is gone, DoPostJson returns the string -10001 and PostHttpReturnCode
            // a negative code instead of throwing, so callers must check these values.
            Assert.Equal("-10001", DoHttpPost.DoPostJson("{}", deadUrl));
            Assert.True(new DoHttpPost().PostHttpReturnCode(deadUrl, "{}", "application/json", 5000).Code < 0);
        }

        [Fact]
        public void TargetFormulasAreSavedWithEnglishSymbols()
        {
            // Full-width brackets, plus sign, multiplication sign, digits and division sign: the
            // expected insert keeps them as given in ExpressChinese and stores ASCII equivalents
            // in Express and QuarterExpress.
            Hashtable ht = new Hashtable { { "Express", "（销售额＋回款）×０.１" }, { "QuarterExpress", "销售额÷３" } };

            Assert.Equal(100, new TargetKind().SaveDetail(ht).Code);

            Assert.Equal("Insert Into HR_AssessTarget_KindDetail([CreateUserID],[Express],[ExpressChinese],[QuarterExpress],[UpdateTime],[UpdateUserID]) "
                + "Values(1001,N'(销售额+回款)*0.1',N'（销售额＋回款）×０.１',N'销售额/3',GetDate(),1001) \n", StandInDb.Commands.Single().Text);
        }

        [Fact]
        public void KindTreeListsTheKindsUnderTheirParents()
        {
            // Parent 0 marks a top-level kind, and each level below the first adds two dashes of
            // indent, as the expected texts show.
            StandInDb.Load("WEB_ResourceKind", "KindID,KindName,Parent,Layer",
                new object[] { "1", "制度", "0", 1 },
                new object[] { "2", "人事制度", "1", 2 },
                new object[] { "4", "考勤制度", "2", 3 },
                new object[] { "3", "表格", "0", 1 });
            DropDownList list = new DropDownList();

            new Kind().KdSelect(list, "4");

            // Children follow their parent depth-first, the placeholder item comes last, and the
            // value passed to KdSelect becomes the selection.
            Assert.Equal(new[] { "制度", "--人事制度", "----考勤制度", "表格", "---请选择---" }, list.Items.Cast<ListItem>().Select(i => i.Text));
            Assert.Equal("4", list.SelectedValue);
        }

        [Fact]
        public void KindTreeLeavesOutAKindWhoseParentIsGone()
        {
            StandInDb.Load("WEB_ResourceKind", "KindID,KindName,Parent,Layer",
                new object[] { "1", "制度", "0", 1 },
                new object[] { "5", "旧表格", "9", 2 });
            DropDownList list = new DropDownList();

            new Kind().KdSelect(list, "1");

            // Kind 5 points at parent 9, which is not loaded, so it never appears even though its
            // own row exists.
            Assert.Equal(new[] { "制度", "---请选择---" }, list.Items.Cast<ListItem>().Select(i => i.Text));
        }
    }
}
