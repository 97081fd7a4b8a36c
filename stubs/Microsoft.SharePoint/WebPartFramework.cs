// Stand-in for SharePoint's web part framework (Microsoft.SharePoint.dll), which no registry serves.
// It holds only what CustomPropertyWebPart and the example host call; the page itself is the host's.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Web.UI;

namespace Microsoft.SharePoint
{
	/// <summary>
	/// SharePoint's Storage enum also defines Shared and None; this stub has only Personal.
	/// </summary>
	public enum Storage { Personal }

	[AttributeUsage(AttributeTargets.Property)]
	public class WebPartStorageAttribute : Attribute
	{
		/// <summary>
		/// This stub ignores the storage scope, while SharePoint uses it to persist the property
		/// either per user or for all users.
		/// </summary>
		public WebPartStorageAttribute(Storage storage) { }
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class FriendlyNameAttribute : Attribute
	{
		public FriendlyNameAttribute(string name) { Name = name; }
		public string Name { get; private set; }
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class HtmlDesignerAttribute : Attribute
	{
		public HtmlDesignerAttribute(string url) { }
		public string DialogFeatures { get; set; }
	}
}

namespace Microsoft.SharePoint.WebPartPages
{
	public abstract class WebPart : Control
	{
		protected override void Render(HtmlTextWriter output) { RenderWebPart(output); }

		protected virtual void RenderWebPart(HtmlTextWriter output) { }

		/// <summary>
		/// This stub returns no tool parts by default, while SharePoint's WebPart returns its
		/// standard WebPartToolPart and CustomPropertyToolPart.
		/// </summary>
		public virtual ToolPart[] GetToolParts() { return new ToolPart[0]; }

		protected internal virtual string GetCustomBuilder(string propertyName) { return null; }

		// The host's tokens: client id, part id, class resource URL and the signed-in user.
		public string ReplaceTokens(string text)
		{
			return text.Replace("_WPQ_", ClientID).Replace("_WPID_", ID)
				.Replace("_WPR_", "/wpresources/" + GetType().Assembly.GetName().Name)
				.Replace("_LogonUser_", Context.User.Identity.Name);
		}
	}

	public abstract class ToolPart : Control
	{
		public string Title { get; set; }
		public bool AllowMinimize { get; set; }
		public bool UseDefaultStyles { get; set; }
		public ToolPane ParentToolPane { get { return (ToolPane)Parent; } }

		protected override void Render(HtmlTextWriter output) { RenderToolPart(output); }

		protected virtual void RenderToolPart(HtmlTextWriter output) { }

		public virtual void ApplyChanges() { }
	}

	// SharePoint's standard pane; nothing of it is called here.
	public class WebPartToolPart : ToolPart { }

	// The pane for the selected part's browsable properties that carry a friendly name.
	public class CustomPropertyToolPart : ToolPart
	{
		IEnumerable<PropertyDescriptor> Properties()
		{
			foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(ParentToolPane.SelectedWebPart))
				if (property.IsBrowsable && property.Attributes[typeof(FriendlyNameAttribute)] != null)
					yield return property;
		}

		protected override void RenderToolPart(HtmlTextWriter output)
		{
			WebPart part = ParentToolPane.SelectedWebPart;
			output.Write("<table>");
			foreach (PropertyDescriptor property in Properties())
			{
				string name = UniqueID + property.Name;
				output.Write("<tr><td>" + HttpUtility.HtmlEncode(((FriendlyNameAttribute)property.Attributes[typeof(FriendlyNameAttribute)]).Name)
					+ "</td><td><input name=\"" + name + "\" type=\"text\" value=\""
					+ HttpUtility.HtmlAttributeEncode(property.Converter.ConvertToString(property.GetValue(part))) + "\">");
				string builder = property.Attributes[typeof(HtmlDesignerAttribute)] == null ? null : part.GetCustomBuilder(property.Name);
				if (builder != null)
					output.Write("<input type=\"button\" value=\"...\" onclick=\"window.open('"
						+ HttpUtility.HtmlAttributeEncode(builder + "?" + name) + "')\">");
				output.Write("</td></tr>");
			}
			output.Write("</table>");
		}

		public override void ApplyChanges()
		{
			foreach (PropertyDescriptor property in Properties())
			{
				string value = Page.Request.Form[UniqueID + property.Name];
				if (value != null)
					property.SetValue(ParentToolPane.SelectedWebPart, property.Converter.ConvertFromString(value));
			}
		}
	}

	public class ToolPane : Control
	{
		public WebPart SelectedWebPart { get; set; }

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			foreach (ToolPart part in SelectedWebPart.GetToolParts())
				Controls.Add(part);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (Page.Request.HttpMethod == "POST")
				foreach (ToolPart part in Controls)
					part.ApplyChanges();
		}

		protected override void Render(HtmlTextWriter output)
		{
			output.Write("<form method=\"post\">");
			foreach (ToolPart part in Controls)
			{
				output.Write("<h3>" + HttpUtility.HtmlEncode(part.Title) + "</h3>");
				part.RenderControl(output);
			}
			output.Write("<input type=\"submit\" value=\"Apply\"></form>");
		}
	}
}
