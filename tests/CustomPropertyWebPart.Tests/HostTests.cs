using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using WebPartHost;
using Xunit;

namespace CustomPropertyWebPart.Tests
{
	public class HostTests
	{
		static string Get()
		{
			int status;
			string page = Program.Serve("GET", "/", null, new byte[0], "alice", out status);
			Assert.Equal(200, status);
			return page;
		}

		static string Post(string form)
		{
			int status;
			string page = Program.Serve("POST", "/", "application/x-www-form-urlencoded", Encoding.UTF8.GetBytes(form), "alice", out status);
			Assert.Equal(200, status);
			return page;
		}

		static string InputName(string page, string pattern)
		{
			return Regex.Match(page, "name=\"(" + pattern + ")\"").Groups[1].Value;
		}

		[Fact]
		public void PageShowsStoredValuesWithTokensReplaced()
		{
			string page = Get();
			Assert.Contains("<div id='mydiv_CustomPropertyWebPart1' STYLE='background-color:Black'>", page);
			foreach (string value in new[] { "This is a Sample String.", "Int: </b>20", "Float: </b>33.33", "Enum: </b>Black", "Color Enum: </font>Red",
				"Current User: </b> alice", "Class Resource Path: </b> /wpresources/CustomPropertyWebPart<", "Web Part ID: </b> CustomPropertyWebPart1<" })
				Assert.Contains(value, page);
			Assert.DoesNotContain("_WP", page);
			Assert.Matches("<h3>My Custom Toolpart</h3>Please enter your custom text: <input name=\"\\w+message\"", page);
		}

		[Fact]
		public void CustomToolPartAppliesEncodedText()
		{
			string text = "say \"hi\" & bye";
			string page = Post(InputName(Get(), "\\w+message") + "=" + HttpUtility.UrlEncode(text));
			Assert.Contains("String from Tool Part: </b> say &quot;hi&quot; &amp; bye", page);
			Assert.Contains("value=\"say &quot;hi&quot; &amp; bye\"", page);
		}
	}
}
