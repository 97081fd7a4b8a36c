using Microsoft.SharePoint;
using Microsoft.SharePoint.WebPartPages;
using System;
using System.Web;
using System.Web.UI;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;

namespace MyWebParts
{
	/// <summary>
	/// Create a custom ToolPart.
	/// </summary>
	[ToolboxData("<{0}:CustomToolPart runat=server></{0}:CustomToolPart>")]
	public class CustomToolPart : ToolPart
	{
		private string inputname;

		public CustomToolPart() 
		{ 
			// You can turn off the default styles used by the ToolPart.
			this.UseDefaultStyles = true;
			this.AllowMinimize = false;
			this.Title = "My Custom Toolpart";
			this.Init += new EventHandler(this.CustomToolPart_Init);
		}

		/// <summary>
		/// The input name comes from UniqueID so several tool parts on one page never share a form
		/// field. It is set at Init, before RenderToolPart writes the field and ApplyChanges reads
		/// it back.
		/// </summary>
		private void CustomToolPart_Init(Object sender, EventArgs e)
		{
			// A file upload control is used as an example.  Each
			// control in the ToolPart collection should have a
			// unique ID.  You can use UniqueID in the ToolPart 
			// control collection to prevent an ID collision.
			// Create a unique name and store that name in the 
			// member variable you plan to use in the RenderToolPart
			// method.  
			this.inputname = this.UniqueID + "message";
		}
		/// <summary>
		/// HtmlAttributeEncode keeps quotes in the stored text from ending the value attribute
		/// early.
		/// </summary>
		protected override void RenderToolPart(HtmlTextWriter output)
		{
			// Retrieve the currently selected Web Part 
			// from the ToolPane.
			ToolPane tp;
			CustomPropertyWebPart myCPWP;
			tp = this.ParentToolPane;
			// The selected part is expected to be a CustomPropertyWebPart; any other type throws
			// InvalidCastException.
			myCPWP = (CustomPropertyWebPart) tp.SelectedWebPart;
		
			// You can render the HTML you place in the control
			// to make it look consistent with the standard
			// SharePoint tool panes.
			output.Write( "Please enter your custom text: "
				+ "<input name=\"" + inputname + "\" "
				+ "type=\"text\" "
				+ "value=\"" + HttpUtility.HtmlAttributeEncode(myCPWP.MyStringforToolPart) + "\">"
				+ "<BR>"); 
		}

		public override void ApplyChanges()
		{
			// Retrieve the currently selected Web Part 
			// from the ToolPane.
			ToolPane tp;
			CustomPropertyWebPart myCPWP;
			tp = this.ParentToolPane;
			myCPWP = (CustomPropertyWebPart) tp.SelectedWebPart;
			
			// If the field was not posted, Form returns null and null is stored.
			myCPWP.MyStringforToolPart = Page.Request.Form[inputname]; 
		}
	}
}
namespace MyWebParts
{
	/// <summary>
	/// The XML namespace scopes the stored property elements, so changing it leaves existing saved
	/// values unread.
	/// </summary>
	[
     	XmlRootAttribute(Namespace="http://samples.example/"), 
    	GuidAttribute("97657068-289B-4b83-96A4-8BFE989C9FEF"),
		ToolboxData("<{0}:CustomPropertyWebPart runat=server></{0}:CustomPropertyWebPart>")
	]
	public class CustomPropertyWebPart : WebPart
	{
		// Set default values for our class instances.
		private const String strDefault = "This is a Sample String.";
		private const bool   boolDefault = false;
		private const int    intDefault = 20;
		/// <summary>
		/// The cast is needed because 33.33 is a double literal, and DefaultValue(floatDefault)
		/// must have the same type as the float property.
		/// </summary>
		private const float  floatDefault = (float)33.33;
		
		// protected so that derived instance can set a custom default value
		protected enumSample enumInstance;
		
		// Define instance variables for our WP.
		private string strMyString;
		private string strMyStringforToolPart;
		private bool boolMyBoolean;
		private int intMyInteger;
		private float floatMyFloat;
		private DateTime datetimeMyDateTime;
		private KnownColor knowncolorMyColor = KnownColor.Red;

		// Our constructor initializes the instance variables 
		// w/their default values.
		public CustomPropertyWebPart()
		{
			// These starting values must match the DefaultValue attributes below. A property equal
			// to its DefaultValue is left out of the stored XML, so on load it keeps whatever the
			// constructor set.
			strMyString        = strDefault;
			strMyStringforToolPart = strDefault;
			boolMyBoolean      = boolDefault;
			intMyInteger       = intDefault;
			floatMyFloat       = floatDefault;
			enumInstance       = enumSample.Black;
			datetimeMyDateTime = DateTime.Now;
		}
		
		/// <summary>
		/// Stored values are read back by element name, so renaming SuperString loses any values
		/// already saved under it.
		/// </summary>
		[
			Category("Custom Properties"),
			DefaultValue(strDefault),
			WebPartStorage(Storage.Personal),
			FriendlyName("Custom String"),
			Description("Type a string value."),
			Browsable(true),
			XmlElement(ElementName="SuperString"),
			HtmlDesigner("MSO_DynamicBuilder")
		]
		public string MyString
		{
			get
			{
				return(strMyString);
			}

			set
			{
				strMyString = value;
			}
		}

		[
			Category("Custom Properties"),
			DefaultValue(boolDefault),
			WebPartStorage(Storage.Personal),
			FriendlyName("Custom Boolean"),
			Description("Select to set value to True."),
			Browsable(true),
			XmlElement(ElementName="SuperBoolean")
		]
		public bool MyBool
		{
			get
			{
				return(boolMyBoolean);
			}

			set
			{
				boolMyBoolean = value;
			}
		}

		/// <summary>
		/// Hidden from the standard property pane; CustomToolPart renders and applies this value
		/// instead.
		/// </summary>
		[
			Category("Custom Properties"),
			DefaultValue(strDefault),
			WebPartStorage(Storage.Personal),
			FriendlyName("Custom String for Toolpart"),
			Description("Used by the toolpart."),
			Browsable(false),
			XmlElement(ElementName="SuperTextforToolpart"),
		]
		public string MyStringforToolPart
		{
			get
			{
				return(strMyStringforToolPart);
			}

			set
			{
				strMyStringforToolPart = value;
			}
		}

		[
			Category("Custom Properties"),
			DefaultValue(intDefault),
			WebPartStorage(Storage.Personal),
			FriendlyName("Custom Integer"),
			Description("Type an integer value."),
			Browsable(true),
			XmlElement(ElementName="SuperInt")
		]
		public int MyInt
		{
			get
			{
				return(intMyInteger);
			}

			set
			{
				intMyInteger = value;
			}
		}

		[
			Category("Custom Properties"),
			DefaultValue(floatDefault),
			WebPartStorage(Storage.Personal),
			FriendlyName("Custom Float"),
			Description("Type a floating point value."),
			Browsable(true),
			XmlElement(ElementName="SuperFloat")
		]
		public float MyFloat
		{
			get
			{
				return(floatMyFloat);
			}

			set
			{
				floatMyFloat = value;
			}
		}

		[
			Category("Custom Properties"),
			WebPartStorage(Storage.Personal),
			FriendlyName("Custom Date Time"),
			Description("Type a DateTime value."),
			Browsable(true),
			XmlElement(typeof(DateTime)),
		]
		public DateTime MyDateTime
		{
			get
			{
				return(datetimeMyDateTime);
			}

			set
			{
				datetimeMyDateTime = value;
			}
		}
		/// <summary>
		/// Always persist MyDateTime. It has no DefaultValue and the constructor sets it to
		/// DateTime.Now, so an unsaved value would show a different time each time the part is
		/// created.
		/// </summary>
		public bool ShouldSerializeMyDateTime() { return true; }

		[
			Category("Custom Properties"),
			DefaultValue(enumSample.Black),
			WebPartStorage(Storage.Personal),
			FriendlyName("Custom Enum"),
			Description("Select a value from the dropdown list."),
			Browsable(true),
			HtmlDesigner("MSO_DynamicBuilder", 
				DialogFeatures="center:yes;dialogHeight=11;dialogWidth=12;status=no;resizable=no;unadorned=yes;")
		]
		public enumSample MyEnum
		{
			get
			{
				return(enumInstance);
			}

			set
			{
				enumInstance = value;
			}
		}

		protected override String GetCustomBuilder(String propertyname)
		{
			// Only these two properties get a custom builder; null means the default editor is
			// used.
			if (propertyname == "MyEnum")
				return(ReplaceTokens("_WPR_/colorbuilder.htm"));
			if (propertyname == "MyString")
				return(ReplaceTokens("_WPR_/colorbuilder.htm"));
			return(null);
		}

		[
			Category("Custom Properties"),
			FriendlyName("Custom Color"),
			Description("Select a color from the dropdown list."),
			Browsable(true),
			WebPartStorage(Storage.Personal),
			XmlElement(typeof(KnownColor))
		]
		public KnownColor MyColor
		{
			get
			{
				return(knowncolorMyColor);
			}

			set
			{
				knowncolorMyColor = value;
			}
		}
		/// <summary>
		/// MyColor has no DefaultValue, so this makes sure the value is written out even when it is
		/// still Red.
		/// </summary>
		public bool ShouldSerializeMyColor() { return true; }

		//
		// The RenderWebPart method writes the contents of your Web Part to the HTML output stream.
		//

		protected override void RenderWebPart (HtmlTextWriter output)
		{
			//Change the background color of the div to show the web part is updating
			output.Write("<div id='mydiv_" + ReplaceTokens("_WPQ_") + "' STYLE='background-color:" + MyEnum.ToString() + "'>");

			//Show that the web part is reading the property
			output.Write("<b>Stored Property Values</b>");
			// Strings are user-entered and are HTML-encoded; the other values are numbers, dates
			// and enum names.
			output.Write("<br><b>String: </b>" + HttpUtility.HtmlEncode(MyString));
			output.Write("<br><b>Boolean: </b>" + MyBool);
			output.Write("<br><b>Int: </b>" + MyInt);
			output.Write("<br><b>Float: </b>" + MyFloat);
			output.Write("<br><b>DateTime: </b>" + MyDateTime);
			output.Write("<br><b>Hour: </b>" + MyDateTime.Hour);
			output.Write("<br><b>Enum: </b>" + MyEnum.ToString());
			output.Write("<br><font color='" + MyColor.ToString() + "'>Color Enum: </font>" + MyColor.ToString());
			output.Write("</div>");		

			//Write out the custom values using token replacement variables
			output.Write("<BR><BR><B>Token replacement</B>"); 
			output.Write("<br><b>Current User: </b> " + ReplaceTokens("_LogonUser_"));
			output.Write("<br><b>Class Resource Path: </b> " + ReplaceTokens("_WPR_"));
			// This is the same _WPQ_ value used in the div id above, which keeps that id unique
			// per web part on the page.
			output.Write("<br><b>Qualifier: </b> " + ReplaceTokens("_WPQ_"));
			output.Write("<br><b>Web Part ID: </b> " + ReplaceTokens("_WPID_"));

			//Write out text sent from tool part
			output.Write("<br><br><b>String from Tool Part: </b> " + HttpUtility.HtmlEncode(MyStringforToolPart.ToString()));
		}

		public enum enumSample{Black,Green,Blue,Yellow};

		public override ToolPart[] GetToolParts()
		{
			ToolPart[] toolparts = new ToolPart[3];
			WebPartToolPart webPartToolPart = new WebPartToolPart();
			CustomPropertyToolPart customPropertyToolPart = new CustomPropertyToolPart();
			CustomToolPart customToolPart = new CustomToolPart();

			toolparts[0] = webPartToolPart;
			toolparts[1] = customPropertyToolPart;
			toolparts[2] = customToolPart;

			return toolparts;

		}
	}
}
