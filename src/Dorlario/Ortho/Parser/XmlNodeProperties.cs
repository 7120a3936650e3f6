/*
 * Holds an XML node's name, optional attribute name and value, and depth;
 * XmlHelper.PatternToXmlNodeProp fills it from a four-part pattern.
 */
namespace Dorlario.Ortho.Parser
{
	public class XmlNodeProperties
	{
		private string	name;
		private string	attr;
		private string	attrValue;
		private int		depth;
		private bool	hasAttr;


		public XmlNodeProperties(string name, string attr, string attrValue, int depth)
		{
			this.name = name;

			this.attr = attr;

			this.depth = depth;

			// AttrValue and HasAttr are set only when attr is not the empty string; otherwise the
			// value stays null and HasAttr false.
			if (this.attr != "")
			{
				this.attrValue = attrValue;
				hasAttr = true;
			}
		}

		/// <summary>
		/// Leaves Attr and AttrValue null.
		/// </summary>
		public XmlNodeProperties(string name, int depth)
		{
			this.name = name;
			this.depth = depth;
			hasAttr = false;
		}

		public string Name
		{
			get { return name; }
			set { this.name = value; }
		}

		public string Attr
		{
			get { return attr; }
			set { this.attr = value; }
		}

		public string AttrValue
		{
			get { return attrValue; }
			set { this.attrValue = value; }
		}

		public int Depth
		{
			get { return depth; }
			set { this.depth = value; }
		}

		public bool HasAttr
		{
			get { return hasAttr; }
			set { this.hasAttr = value; }
		}
	}
}
