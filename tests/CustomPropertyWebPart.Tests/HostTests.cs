/*
 * Tests the example host by calling Program.Serve directly as user alice, with no listener. Get
 * fetches a page and checks its status. Apply reposts a page's text inputs as a form post with
 * chosen values changed, so each test reads the page that the applied values render. The facts
 * cover token replacement, both tool panes, HTML encoding and the served color builder.
 */
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using WebPartHost;
using Xunit;

namespace CustomPropertyWebPart.Tests
{
	public class HostTests
	{
		static string Get(string path = "/", int expectedStatus = 200)
		{
			int status;
			string page = Program.Serve("GET", path, null, new byte[0], "alice", out status);
			Assert.Equal(expectedStatus, status);
			return page;
		}

		// Posts every input of the page, as a browser does, with the values given for the inputs whose names end so.
		static string Apply(string page, params string[] changes)
		{
			var form = new StringBuilder();
			// Only text inputs written with name, type and value in this order match, so buttons
			// are skipped. Values are HTML-decoded here and URL-encoded below, so the post carries
			// the raw text.
			foreach (Match input in Regex.Matches(page, "<input name=\"(\\w+)\" type=\"text\" value=\"([^\"]*)\""))
			{
				string name = input.Groups[1].Value, value = HttpUtility.HtmlDecode(input.Groups[2].Value);
				for (int i = 0; i < changes.Length; i += 2)
					if (name.EndsWith(changes[i]))
						value = changes[i + 1];
				form.Append(name + "=" + HttpUtility.UrlEncode(value) + "&");
			}
			int status;
			page = Program.Serve("POST", "/", "application/x-www-form-urlencoded", Encoding.UTF8.GetBytes(form.ToString()), "alice", out status);
			Assert.Equal(200, status);
			return page;
		}

		[Fact]
		public void PageShowsStoredValuesWithTokensReplaced()
		{
			string page = Get();
			Assert.Contains("<div id='mydiv_CustomPropertyWebPart1' STYLE='background-color:Black'>", page);
			foreach (string value in new[] { "This is a Sample String.", "Int: </b>20", "Float: </b>33.33", "Enum: </b>Black", "Color Enum: </font>Red",
				"Current User: </b> alice", "Class Resource Path: </b> /wpresources/CustomPropertyWebPart<", "Web Part ID: </b> CustomPropertyWebPart1<" })
				Assert.Contains(value, page);
			// No _WPQ_, _WPID_, _WPR_ or _LogonUser_ token may remain on the page.
			Assert.DoesNotContain("_WP", page);
			Assert.Matches("<h3>My Custom Toolpart</h3>Please enter your custom text: <input name=\"\\w+message\"", page);
		}

		[Fact]
		public void CustomToolPartAppliesEncodedText()
		{
			// The quotes and the ampersand must come back encoded both in the rendered text and in
			// the input's value attribute.
			string page = Apply(Get(), "message", "say \"hi\" & bye");
			Assert.Contains("String from Tool Part: </b> say &quot;hi&quot; &amp; bye", page);
			Assert.Contains("value=\"say &quot;hi&quot; &amp; bye\"", page);
		}

		[Fact]
		public void CustomPropertiesPaneAppliesTypedValues()
		{
			string page = Apply(Get(), "MyInt", "7", "MyBool", "True", "MyEnum", "Blue", "MyColor", "Green", "MyDateTime", "2026-12-10 09:30");
			foreach (string value in new[] { "Int: </b>7<", "Boolean: </b>True<", "background-color:Blue'", "Color Enum: </font>Green<", "Hour: </b>9<",
				"String: </b>This is a Sample String.<", "MyInt\" type=\"text\" value=\"7\"", "MyBool\" type=\"text\" value=\"True\"",
				"MyEnum\" type=\"text\" value=\"Blue\"", "MyColor\" type=\"text\" value=\"Green\"" })
				Assert.Contains(value, page);
			// Only the time is checked, because the converter renders the date in a
			// culture-dependent form.
			Assert.Matches("MyDateTime\" type=\"text\" value=\"[^\"]*09:30", page);
		}

		[Fact]
		public void BuilderButtonsOpenTheServedColorBuilder()
		{
			string page = Get();
			MatchCollection buttons = Regex.Matches(page, "window.open\\('/wpresources/CustomPropertyWebPart/colorbuilder.htm\\?\\w+?(My\\w+)'\\)");
			// The lazy id prefix leaves the property name in group 1. Only MyString and MyEnum get
			// builder buttons, in that order, and the tool part's MyStringforToolPart gets none.
			Assert.Equal(new[] { "MyString", "MyEnum" }, buttons.Cast<Match>().Select(button => button.Groups[1].Value));
			Assert.DoesNotContain("MyStringforToolPart", page);
			Assert.Contains("pick('Blue')", Get("/wpresources/CustomPropertyWebPart/colorbuilder.htm"));
			// A missing resource throws inside Serve and answers 500.
			Get("/wpresources/CustomPropertyWebPart/missing.htm", 500);
		}
	}
}
