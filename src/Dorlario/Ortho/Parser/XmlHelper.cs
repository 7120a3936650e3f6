using System.Collections.Generic;
using System.Xml;

namespace Dorlario.Ortho.Parser
{
	public class XmlHelper
	{
		private const int HEADER_NODES_DEPTH_SUM = 5;
		private const int XML_NODE_PARAM_COUNT   = 4;

		/// <summary>
		/// XML file pattern separator. Gets 'Script;Parameters;UpVectorX;0' pattern
		/// </summary>
		private char[] XML_NODE_PARAM_SEP = { ';' }; 

		/// <summary>
		/// Expects "name;attr;value;depth"; the split is capped at four parts so the last one may
		/// hold further separators, and fewer parts throw.
		/// </summary>
		public XmlNodeProperties PatternToXmlNodeProp(string pattern)
		{
			string[] strProp = pattern.Split(XML_NODE_PARAM_SEP, XML_NODE_PARAM_COUNT);
			return new XmlNodeProperties(strProp[0], 
			                             strProp[1],
			                             strProp[2],
			                             int.Parse(strProp[3]));
		}

		/// <summary>
		/// Collects every node list found down to the requested depth by recursive descent.
		/// </summary>
		public void GetNodesAtDepth(ref List<XmlNodeList> nodesBlocks, XmlNodeList nodes, int currentDepth, int nodesDepth)
		{
			if (currentDepth > nodesDepth)
				return;

			// Each list down to the requested depth is added once, so tiles directly under the
			// root or under a child of it are found too.
			nodesBlocks.Add(nodes);

			foreach (XmlNode node in nodes)
			{
				GetNodesAtDepth(ref nodesBlocks, node.ChildNodes, currentDepth + 1, nodesDepth);
			}
		}
	}
}
