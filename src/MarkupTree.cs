/*
 * Reads a markup file into a tree of TreeNode lists and writes that tree back out, either as
 * indented text or to a file. LoadFile hands the file's bytes to ParseBytes. ParseBytes strips
 * whitespace runs and comments, splits off the header text through ParseCharset, and passes the
 * root element to ParseNodes. ParseNodes walks the tags with ReadTag and grows the tree through
 * AddNode, which puts nodes into rootNodes whenever it is given a null list. BuildText and
 * WriteNodes walk rootNodes recursively with the same format strings and emit the stored header
 * and title once, before the first top-level container. The title, bodySource and charset fields
 * are filled while parsing or through the setters, and output reads them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using App.Records;

/// <summary>
/// One instance holds one document; loading again appends to the same rootNodes, because nothing
/// here clears it.
/// </summary>
public sealed class MarkupTree
{		//-------------------------------------------------------------
		/// <summary>
		/// Top-level nodes; AddNode, FindChildren and FindLeaf fall back to this list when given a
		/// null list.
		/// </summary>
		private readonly List<TreeNode> rootNodes;
		/// <summary>
		/// Set by NormalizeNode when a node name contains its marker; when non-null, output writes
		/// the first top-level container with the root format and this title.
		/// </summary>
		private string title;
		/// <summary>
		/// Header text taken from before the root element, trimmed, with the line terminator
		/// appended; output writes it ahead of the root line.
		/// </summary>
		private string bodySource;
		/// <summary>
		/// Picks UTF-8 over Encoding.Default when ParseBytes decodes the filtered bytes; parsing
		/// only ever sets it true, and only SetUtf8 can clear it.
		/// </summary>
		private bool utf8;
		/// <summary>
		/// Last result of TrimAtMarker; empty when the marker was not found.
		/// </summary>
		private string trimmedName;

		/// <summary>
		/// Value read by ParseCharset; while it is empty, output writes bodySource without
		/// substitution.
		/// </summary>
		private string charset = string.Empty;
		/// <summary>
		/// Set by LoadFile only when the file opened.
		/// </summary>
		private string filePath = string.Empty;
		//-------------------------------------------------------------
		public MarkupTree()
		{
			rootNodes = new List<TreeNode>();
			title = null;
			bodySource = null;
			utf8 = false;
		}
		//-------------------------------------------------------------
		public List<TreeNode> AddNode(List<TreeNode> list, TreeNode node)
		{
			// Returns the list the caller should add the following nodes to: a fresh children list
			// when CheckLeaf reports a container, otherwise the list the node joined. A null list
			// means the top level, so the node goes into rootNodes; the returned list is never
			// null. Names starting with '<' are raw tag text and are cleaned by NormalizeNode
			// before the container check.
			node.ReplaceParents(list);
			// check if xml header
			if (node.GetName()[0] == '<')
				this.NormalizeNode(node);	// normalize and decode
			
			if (node.CheckLeaf())
			{	// if container then create new list and return it, else return this list
				var children = new List<TreeNode>();
				node.SetChildren(children);
				if (list == null)
					this.rootNodes.Add(node);
				else
					list.Add(node);
				return children;
			}
			if (list == null)
			{ this.rootNodes.Add(node); return this.rootNodes; }
			list.Add(node); return list;
		}
		/// <summary>
		/// A null node is ignored; otherwise List.Remove drops only the first equal entry.
		/// </summary>
		private void RemoveNode(List<TreeNode> list, TreeNode node)
		{	// remove the same already added items
			if (node != null)
				list.Remove(node);
		}
		/// <summary>
		/// Recurses into containers that have a children list and hands every other node at this
		/// level to RemoveNode.
		/// </summary>
		private void RemoveLeaves(List<TreeNode> list)
		{	// Remove items that contain <*</* &/*
			if (list != null)
			{
				foreach (var node in list)
				{
					if (node.CheckLeaf() && node.GetChildren() != null)
						this.RemoveLeaves(node.GetChildren());
					else
						this.RemoveNode(list, node);
				}
			}
		}
		/// <summary>
		/// Stored trimmed; GetTitle maps a title that was never set to an empty string.
		/// </summary>
		public void SetTitle(string text)  { this.title = text.Trim(); }		// save file header
		public string GetTitle()        { return this.title != null ? this.title : string.Empty; }
		public string GetCharset()        { return this.charset; }
		/// <summary>
		/// The marker is searched in a lowercased copy, but characters are copied from the original
		/// text, so the value keeps its case. Copying starts one character past the marker's end
		/// and stops at the next double quote; e.g. a 7-character marker at index 10 starts copying
		/// at index 18. Without the marker, charset keeps its earlier value. A null text changes
		/// nothing.
		/// </summary>
		public void ParseCharset(string text)
		{
			if (text != null)
			{
				var lower = text.ToLower(); var marker = StringTable.akd(-598029256);
				var pos = lower.IndexOf(marker);
				if (pos >= 0)
				{
					this.charset = string.Empty;
					pos += marker.Length + 1;
					for (var i = pos; i < text.Length && text[i] != '"'; i++)
						this.charset += text[i];
				}
				// The appended string is the same one the output methods use as line terminator,
				// so the root line starts on a fresh line after the header.
				this.bodySource = text.Trim() + StringTable.akd(-598181448);
			}
		}		// save file header
		//-------------------------------------------------------------
		// Получение цикла по имени, он должен быть первым среди одинаковых циклов по имени
		//-------------------------------------------------------------
		public List<TreeNode> FindChildren(List<TreeNode> list, string name)
		{	// find list by text
			// Depth-first: each node is tested before its own subtree, and a match inside an
			// earlier sibling's subtree ends the search, so the first match in document order
			// wins. Only containers with a children list are matched or descended into; null means
			// no match anywhere.
			var source = list; if (list == null) source = this.rootNodes; List<TreeNode> found = null;
			foreach (var node in source)
			{
				if (found == null)
				{
					if (node.CheckLeaf() && node.GetChildren() != null && node.GetName() == name)
						return node.GetChildren();
					else if (node.CheckLeaf() && node.GetChildren() != null)
						found = this.FindChildren(node.GetChildren(), name);
				}
			}
			return found;
		}
		public TreeNode FindLeaf(List<TreeNode> list, string name)
		{	// find item by text
			// Looks only at the given level, not into children, and accepts only nodes that are
			// not containers and have no children list.
			foreach (var node in list ?? this.rootNodes)
			{
				if (!node.CheckLeaf() && node.GetChildren() == null && node.GetName() == name)
					return node;
			}
			return null;
		}
		public TreeNode FindMatch(List<TreeNode> list, TreeNode sample)
		{	// find item by text including value
			// When the sample has a path, name and path must both be equal; with a null path the
			// first node with the same name is taken. Only this level is searched, and null means
			// no match.
			TreeNode found = null;
			foreach (var node in list)
			{
				if (node.GetName() == sample.GetName())
				{
					if (sample.GetPath() != null)
					{
						if (node.GetPath() == sample.GetPath())
						{
							found = node; break;
						}
					}
					else
					{
						found = node;
						break;
					}
				}
			}
			return found;
		}
		public TreeNode FindByKey(List<TreeNode> list, string key)
		{	// find node without template <? and <! like Name and includes [Name] 
			// An exact hint match or a name that contains key as a substring accepts a node,
			// whichever comes first in list order, so a short key can match a longer name.
			foreach (var node in list)
				if (node.GetHint() == key || node.GetName().Contains(key))
				  return node;
			return null;
		}
		public string GetBodySource()		    { return this.bodySource; }
		/// <summary>
		/// Returns the live list, so changes by callers alter the tree itself.
		/// </summary>
		public List<TreeNode> GetRootNodes(){ return this.rootNodes; }
		//-------------------------------------------------------------
		public void SetUtf8(bool value) { this.utf8 = value; }
		/// <summary>
		/// Appends to the caller's text rather than replacing it, starting at depth 0; always
		/// returns true.
		/// </summary>
		public bool BuildText(ref string text)
			{ var depth = 0; return this.BuildText(ref text, this.rootNodes, ref depth); }
		/// <summary>
		/// Each line starts with lineFormat filled with depth * 2 spaces: depth 3 gives six, depth
		/// 0 none. The branches and formats here match WriteNodes line for line, so a change to one
		/// needs the same change in the other.
		/// </summary>
		private bool BuildText(ref string text, List<TreeNode> nodes, ref int depth)
		{
			// headerDone is local to each call, and only the depth-0 call can enter the header
			// branch, so the header and title go out once, before the first top-level container.
			var headerDone = false; string pad = string.Empty;
			var newLine = StringTable.akd(-598181448); var lineFormat = StringTable.akd(-598180146);
			var openFormat = StringTable.akd(-598077297); var openPrefixFormat = StringTable.akd(-598029112); string closeFormat;
			string closePrefixFormat; var attrFormat = StringTable.akd(-598029096); var attrPrefixFormat = StringTable.akd(-598029063);
			var rootFormat = StringTable.akd(-598029154);
			closeFormat = StringTable.akd(-598077285); closePrefixFormat = StringTable.akd(-598029138);
			foreach (var node in nodes)
			{	// prepare items
				var line = string.Format(lineFormat, depth == 0 ? string.Empty : pad.PadLeft(depth * 2, ' '));
				string tag;
				if (node.CheckLeaf() && node.GetChildren() != null)
				{	// add container items
					// bodySource is written with the charset text replaced by a fixed string; with
					// an empty charset it is written as stored.
					if (depth == 0 && this.title != null && !headerDone)
					{
						if (this.bodySource != null)
						{
							var header = this.GetCharset().Length > 0 ? this.bodySource.Replace(this.GetCharset(), StringTable.akd(-598029135)) : this.bodySource;
							text = text + header;
						}
						tag = string.Format(rootFormat, node.GetName(), this.title);
						headerDone = true;
					}
					else if (node.GetValue() != null) tag = string.Format(openPrefixFormat, node.GetValue(), node.GetName());
					else tag = string.Format(openFormat, node.GetName());
					line = line + tag + newLine; text = text + line;
					//----------------------
					depth++;
					// recursion
					this.BuildText(ref text, node.GetChildren(), ref depth);
					// depth is shared by ref with the recursive call, so it must be restored here
					// before the closing tag's indentation is computed.
					depth--;
					//-----------------------
					line = string.Format(lineFormat, depth == 0 ? string.Empty : pad.PadLeft(depth * 2, ' '));
					// add end container
					if (node.GetValue() != null) tag = string.Format(closePrefixFormat, node.GetValue(), node.GetName());
					else tag = string.Format(closeFormat, node.GetName());
					line = line + tag + newLine; text = text + line;
				}
				else
				{	// add items
					line = string.Format(lineFormat, depth == 0 ? string.Empty : pad.PadLeft(depth * 2, ' '));
					// A node with both label and hint uses the attribute format with the escaped
					// path. A label without a hint leaves the tag empty, so only the lineFormat
					// prefix and terminator are written. Any other node puts its escaped path
					// between an open and a close tag.
					if (node.GetLabel() != null && node.GetHint() != null)
					{
						if (node.GetValue() != null)
							tag = string.Format(attrPrefixFormat, node.GetValue(), node.GetName(), node.GetLabel(), node.GetHint(), EscapeText(node.GetPath()), node.GetValue(), node.GetName());
						else tag = string.Format(attrFormat, node.GetName(), node.GetLabel(), node.GetHint(), EscapeText(node.GetPath()), node.GetName());
					}
					else if (node.GetLabel() != null && node.GetHint() == null) tag = string.Empty;
					else
					{
						if (node.GetValue() != null) tag = string.Format(openPrefixFormat, node.GetValue(), node.GetName()); else tag = string.Format(openFormat, node.GetName());
						line += tag;
						line += EscapeText(node.GetPath());
						// The close tag uses the name cut at TrimAtMarker's marker, while the open
						// tag keeps the full name.
						if (node.GetValue() != null) tag = string.Format(closePrefixFormat, node.GetValue(), this.TrimAtMarker(node.GetName()));
						else tag = string.Format(closeFormat, this.TrimAtMarker(node.GetName()));
					}
					line = line + tag + newLine; text = text + line;
				}
			}
			return true;
		}
		/// <summary>
		/// useUtf8 alone picks the encoding; the utf8 field is not consulted. The result is true
		/// once the file opened and was closed. A failed Open or any exception returns false, and
		/// exceptions are not reported.
		/// </summary>
		public bool SaveFile(string path, bool useUtf8)
		{
			var result = false;
			try
			{
				var writer = new FileWriter(path, 512);
				if (writer.Open(FileMode.Create))
				{
					if (useUtf8) writer.SetEncoding(Encoding.UTF8); else writer.SetEncoding(Encoding.Default);
					var depth = 0;
					result = this.WriteNodes(writer, this.rootNodes, ref depth);
					writer.Close();
					result = true;
				}
			}
			catch { }
			return result;
		}
		/// <summary>
		/// Same walk as BuildText, but each finished line is written to writer instead of being
		/// appended to a string.
		/// </summary>
		private bool WriteNodes(FileWriter writer, List<TreeNode> nodes, ref int depth)
		{
			var headerDone = false; var pad = string.Empty;
			var newLine = StringTable.akd(-598181448); var lineFormat = StringTable.akd(-598180146);
			var openFormat = StringTable.akd(-598077297); var openPrefixFormat = StringTable.akd(-598029112); string closeFormat;
			var attrFormat = StringTable.akd(-598029096); var attrPrefixFormat = StringTable.akd(-598029063);				
			var rootFormat = StringTable.akd(-598029154);
			closeFormat = StringTable.akd(-598077285);
			var closePrefixFormat = StringTable.akd(-598029138);
			foreach (var node in nodes)
			{	// prepare items
				string line = string.Format(lineFormat, depth == 0 ? string.Empty : pad.PadLeft(depth * 2, ' '));
				string tag;
				if (node.CheckLeaf() && node.GetChildren() != null)
				{	// add container items
					if (depth == 0 && this.title != null && !headerDone)
					{
						if (this.bodySource != null)
						{
							var header = this.GetCharset().Length > 0 ? this.bodySource.Replace(this.GetCharset(), StringTable.akd(-598029135)) : this.bodySource;
							// Header bytes go out directly, before the root line, with the same
							// charset substitution as in BuildText.
							writer.Write(header, 0, header.Length);
						}
						tag = string.Format(rootFormat, node.GetName(), this.title);
						headerDone = true;
					}
					else if (node.GetValue() != null) tag = string.Format(openPrefixFormat, node.GetValue(), node.GetName());
					else tag = string.Format(openFormat, node.GetName());
					line = line + tag + newLine;
					writer.Write(line, 0, line.Length);
					//----------------------
					depth++;
					// recursion
					this.WriteNodes(writer, node.GetChildren(), ref depth);
					// Restored after the recursive call so the closing tag is indented at the
					// container's own depth.
					depth--;
					//-----------------------
					line = string.Format(lineFormat, depth == 0 ? string.Empty : pad.PadLeft(depth * 2, ' '));
					// add end container
					if (node.GetValue() != null) tag = string.Format(closePrefixFormat, node.GetValue(), node.GetName());
					else tag = string.Format(closeFormat, node.GetName());
					line = line + tag + newLine;
					writer.Write(line, 0, line.Length);
				}
				else
				{	// add items
					line = string.Format(lineFormat, depth == 0 ? string.Empty : pad.PadLeft(depth * 2, ' '));
					if (node.GetLabel() != null && node.GetHint() != null)
					{
						if (node.GetValue() != null)
							tag = string.Format(attrPrefixFormat, node.GetValue(), node.GetName(), node.GetLabel(), node.GetHint(), this.EscapeText(node.GetPath()), node.GetValue(), node.GetName());
						else
							tag = string.Format(attrFormat, node.GetName(), node.GetLabel(), node.GetHint(), this.EscapeText(node.GetPath()), node.GetName());
					}
					else if (node.GetLabel() != null && node.GetHint() == null) tag = string.Empty;
					else
					{
						if (node.GetValue() != null) tag = string.Format(openPrefixFormat, node.GetValue(), node.GetName()); else tag = string.Format(openFormat, node.GetName());
						line += tag;
						line += this.EscapeText(node.GetPath());
						if (node.GetValue() != null) tag = string.Format(closePrefixFormat, node.GetValue(), this.TrimAtMarker(node.GetName()));
						else tag = string.Format(closeFormat, this.TrimAtMarker(node.GetName()));
					}
					// encode all xml
					line = line + tag + newLine;
					writer.Write(line, 0, line.Length);
				}
			}
			return true;
		}
		//--------------------------------------------------------------------------------
		public string GetFilePath()
		{ return this.filePath; }
		/// <summary>
		/// Content is read as text and re-encoded to UTF-8 bytes, so utf8 is forced true before
		/// ParseBytes decodes them. Parsed nodes are appended to rootNodes, and true is returned
		/// even when the file did not open.
		/// </summary>
		public bool LoadFile(string path)	// open XML
		{
			var reader = new FileWriter(path, 512);
			if (reader.Open(FileMode.Open))
			{
				this.filePath = path;
				var data = Encoding.UTF8.GetBytes(reader.ReadAll()); this.utf8 = true; this.ParseBytes(data, 16);
			}
			// Runs whether or not Open succeeded.
			reader.Close();
			return true;
		}
		//--------------------------------------------------------------------------------
		public List<TreeNode> ParseBytes(byte[] data, int level)
		{	// create a list of xml items 
			// Handed to ParseNodes as a null list, which AddNode treats as the top level, so the
			// tree is built in rootNodes.
			List<TreeNode> result = null;
			try
			{
				// One extra byte leaves room for the zero written after the filtered data.
				var buffer = new byte[data.Length + 1];
				var skipSpace = false; var length = data.Length; int i, count = 0;
				// filter
				for (i = 0; i < length; i++)
				{	// fix spacings
					// A '>' followed by CR, LF or tab is copied, and i moves onto that whitespace,
					// which the skipSpace filter below then drops. From there on, spaces, tabs, CR
					// and LF are dropped until the next '<', so '>\r\n  <a>' becomes '><a>' and
					// '>\n hello world<' becomes '>helloworld<'. A '>' followed by a space does
					// not start skipping.
					if ((i + 1 < length && data[i] == '>' && data[i + 1] == '\r') ||
						(i + 1 < length && data[i] == '>' && data[i + 1] == '\n') ||
						(i + 1 < length && data[i] == '>' && data[i + 1] == '\t'))
					{
						buffer[count++] = data[i++]; skipSpace = true;
					}
					else if (i + 3 < length && data[i] == '<' && data[i + 1] == '!' && data[i + 2] == '-' && data[i + 3] == '-')
					{	// remove comment
						// The terminator scan starts at i + 3 and stops three bytes before the
						// end. i is then set just past the terminator, so the byte after it still
						// goes through the filter below in this pass. E.g. in 'a<!--x-->b' the '<'
						// is at 1, the terminator at 6, and i becomes 9, the 'b'. Without a
						// terminator, i reaches the end and the rest is dropped.
						var end = i + 3;
						while (end < length - 3)
						{
							if (data[end] == '-' && data[end + 1] == '-' && data[end + 2] == '>') break;
							end++;
						}
						if (end < length) i += end + 3 - i;
						if (i >= length) break;
					}
					else if (data[i] == '<')
					{
						// A '<' ends any whitespace skipping.
						skipSpace = false;
					}
					if (skipSpace)
					{	// filter
						if (data[i] != '\r' && data[i] != '\n' &&
							data[i] != ' ' && data[i] != '\t')
							buffer[count++] = data[i];
					}
					else buffer[count++] = data[i];
				}
				// Terminating zero; decoding below uses count, so it never enters the text.
				buffer[count] = 0;
				// 'UTF-8' at the end of header 
				int depth = 0;
				// 'utf-8' in any letter case, anywhere in the filtered bytes, switches to UTF-8
				// decoding; no match leaves utf8 as it was.
				for (i = 0; i < buffer.Length - 5; i++)
				{
					if ((buffer[i] == 'u' || buffer[i] == 'U'))
						if ((buffer[i + 1] == 't' || buffer[i + 1] == 'T'))
							if ((buffer[i + 2] == 'f' || buffer[i + 2] == 'F'))
								if ((buffer[i + 3] == '-' && buffer[i + 4] == '8'))
								{
									this.utf8 = true; break; 
								}
				}
				var text = this.utf8 ? Encoding.UTF8.GetString(buffer, 0, count) : Encoding.Default.GetString(buffer, 0, count);
				if (text.Length > 0)
				{
					// Parsing goes on only when the text ends with '>' and is at least two
					// characters long; otherwise nothing is added.
					var pos = text[text.Length - 1] == '>' ? text.Length - 1 : -1;
					if (pos > 0)
					{	
						level++;
						// The first two characters must equal one of two header markers; text
						// starting with neither is ignored.
						if (text.Substring(0, 2) == StringTable.akd(-598029491) || text.Substring(0, 2) == StringTable.akd(-598029500))
						{	// get file header
							// The header ends at the first '<' after index 0; it goes to
							// ParseCharset and is cut off, so text then begins at the root
							// element.
							for (pos = 1; pos < text.Length && text[pos] != '<'; pos++) { }
							
							this.ParseCharset(text.Substring(0, pos));
							text = text.Remove(0, pos);
							if (text != string.Empty)
							{
								for (pos = 0; pos < text.Length && text[pos] != '>'; pos++) { }
								if (pos > 0 && pos < text.Length)
								{
									// The root's open tag, through its first '>'.
									var rootTag = text.Substring(0, pos + 1);
									var closeTag = string.Empty;
									// The root close tag is built from the open tag up to its
									// first space or '>', at most 128 characters, with a marker
									// string after each '<' and a suffix at the end, the same
									// shape ReadTag builds.
									for (i = 0; i < 128 && (text[i] != ' ' && text[i] != '>' && i < text.Length); i++)
									{
										if (text[i] == '<')
											closeTag += text[i] + StringTable.akd(-598076012);
										else
											closeTag += text[i];
									}

									closeTag += StringTable.akd(-598091753);
									// body runs from the root's open tag through the first
									// occurrence of its close tag; anything after that is not
									// parsed.
									pos = text.IndexOf(closeTag);
									if (pos >= 0)
									{
										string body;
										body = text.Substring(0, pos + closeTag.Length);
										this.ParseNodes(result, ref depth, body, rootTag, level);
									}
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Any exception goes to the error log with its message and is not rethrown; nodes
				// added before the failure stay in rootNodes.
				FileWriter.WriteError(StringTable.akd(-598029473) + ex.Message);
			}
			return result;
		}
		//-------------------------------------------------------------
		public TreeViewItem FindTreeItem(TreeView tree, string text)
		{
			// Pre-order search: an item whose header text contains text is returned before its
			// children are searched, the first match ends the search, and null means no match.
			TreeViewItem found = null;
			foreach (TreeViewItem item in tree.Items)
			{
				if (item.Header.ToString().Contains(text)) found = item;
				else found = this.FindTreeItem(item, text);
				if (found != null) break;
			}
			return found;
		}
		private TreeViewItem FindTreeItem(TreeViewItem parent, string text)
		{
			// Same search below one item; the two overloads differ only in where the Items
			// collection comes from.
			TreeViewItem found = null;
			foreach (TreeViewItem item in parent.Items)
			{
				if (item.Header.ToString().Contains(text)) found = item;
				else found = this.FindTreeItem(item, text);
				if (found != null) break;
			}
			return found;
		}
		/// <summary>
		/// Consumes source one sibling element at a time. ReadTag gives the next open and close
		/// tag, and the content between them becomes either a container, when it starts with '&lt;'
		/// and is parsed recursively into the new children list, or a text node. rest then advances
		/// past that close tag. Siblings join list, or rootNodes when list is null. The result is
		/// the list from the last AddNode call.
		/// </summary>
		private List<TreeNode> ParseNodes(List<TreeNode> list, ref int depth, string source, string tagText, int level)
		{	// read items one by one and create objects
			// Raised here and lowered on return, so depth follows recursion nesting.
			depth++;
			string closeTag;
			int pos;
			string rest;
			var added = new List<TreeNode>();

			closeTag = string.Empty; string openTag = string.Empty; int start = 0;
			rest = source;
			// detect name
			this.ReadTag(rest, ref openTag, ref closeTag);
			//detect start name
			pos = rest.IndexOf(closeTag);
			// Without a matching close tag, the alternative marker is searched instead and content
			// is taken from the start of rest; otherwise content starts after the open tag.
			if (pos < 0)
			{
				closeTag = StringTable.akd(-598029558);
				pos = rest.IndexOf(closeTag);
			}
			else start += openTag.Length;

			if (pos >= 0)
			{	// if find name
				string inner;
				// With the alternative marker, inner runs from the start through the marker
				// itself; otherwise it is the text between the open and close tags.
				if (closeTag == StringTable.akd(-598029558)) inner = rest.Substring(start, pos + closeTag.Length);
				else inner = rest.Substring(start, pos - start);
				// create <item
				int first = 0;
				int i;
				while (inner.Length > 0)
				{
					if (inner[first] == '<' && closeTag != StringTable.akd(-598029558))
					{
						added = this.AddNode(list, new TreeNode(openTag.Trim(), null));
						if (added != null)
						{
							this.ParseNodes(added, ref depth, inner, tagText, level);
						}
					}
					else
					{
						if (inner[first] == '<' && closeTag == StringTable.akd(-598029558))
							added = this.AddNode(list, new TreeNode(openTag.Trim(), null));
						else
						{	// simple text item
							// Text content runs up to the next '<' and is unescaped; the untrimmed
							// openTag becomes the name, and AddNode normalises names that begin
							// with '<'.
							tagText = string.Empty;
							for (i = 0; i < inner.Length && inner[i] != '<'; i++)
								tagText += inner[i];
							added = this.AddNode(list, new TreeNode(openTag, UnescapeText(tagText), null));
						}
					}
					if (added !=null)
					{
						// rest moves past the first occurrence of the current close tag, and the
						// next sibling's tags are read from there.
						pos = rest.IndexOf(closeTag) + closeTag.Length;
						rest = rest.Substring(pos);
						//------------------------------------
						this.ReadTag(rest, ref openTag, ref closeTag);
						// An empty closeTag from ReadTag, as for an empty rest, leaves pos at -1,
						// which empties inner and ends the loop.
						if (closeTag.Length > 0)
							pos = rest.IndexOf(closeTag); else pos = -1;
						if (pos == -1)
						{	// not found
							if (closeTag.Length > 0)
							{
								closeTag = StringTable.akd(-598029558);
								pos = rest.IndexOf(closeTag);
							}
						}
						else
						{
							// Each position where rest starts with the first closeTag.Length - 1
							// characters of openTag raises nesting, and each closeTag occurrence
							// lowers it. Since rest starts with the open tag, position 0 raises it
							// to 1, and the loop stops where nesting returns to zero. That index
							// becomes pos; running off the end gives -1.
							var nesting = 0;
							for (i = 0; i < rest.Length && openTag.Length >= 0 && closeTag.Length >= 0; i++)
							{
								if (rest.Substring(i, closeTag.Length - 1) == openTag.Substring(0, closeTag.Length - 1))
									nesting++;
								if (rest.Substring(i, closeTag.Length) == closeTag)
									nesting--;
								if (nesting == 0) break;
							}
							if (i < rest.Length) pos = i; else pos = -1;
						}
						//-------------------------
						if (pos >= 0)
						{	// substring name
							// Prepares inner for the next pass: content after the open tag up to
							// pos, or from the start of rest when openTag equals the alternative
							// marker; pos of -1 empties inner.
							if (openTag == StringTable.akd(-598029558))
							{
								inner = rest.Substring(0, pos - closeTag.Length >= 0 ? pos - closeTag.Length : 0);
							}
							else
							{
								inner = rest.Substring(openTag.Length, pos - closeTag.Length >= 0 ? pos - openTag.Length : 0);
							}
						}
						else
						{	
							inner = string.Empty;
						}
					}
				}
			}
			depth--; return added;
		}
		/// <summary>
		/// Reads up to the first '&gt;'. openTag receives every character before it, plus a suffix
		/// string when any was read. closeTag receives each '&lt;' followed by a marker string,
		/// then the name before the first space or tab, then the suffix once, but only when a
		/// '&lt;' was seen. E.g. for '&lt;item id=1&gt;rest' the name part is 'item', and ' id=1'
		/// goes into openTag only. An empty source yields two empty strings.
		/// </summary>
		private void ReadTag(string source, ref string openTag, ref string closeTag)
		{	// search name in <a> or <a> or <an/>
			int i;
			bool inAttributes;
			openTag = string.Empty; closeTag = string.Empty; i = 0; var opened = 0;
			for (inAttributes = false; i < source.Length && source[i] != '>'; i++)
			{
				if (source[i] == '<')
				{
					closeTag += source[i] + StringTable.akd(-598076012); opened++;
				}
				else if (source[i] == ' ' || source[i] == '\t')
				{
					if (!inAttributes)
					{
						inAttributes = true;
						if (opened != 0) closeTag += StringTable.akd(-598091753);
					}
				}
				else if (!inAttributes) closeTag += source[i];
				openTag += source[i];
			}
			if (i != 0) openTag += StringTable.akd(-598091753);
			if (!inAttributes && opened != 0) closeTag += StringTable.akd(-598091753);
		}
		/// <summary>
		/// Every '&lt;' and '&gt;' is removed from the name. If the result contains the marker, the
		/// part from the marker on becomes the title through SetTitle, so a later such node
		/// replaces it, and the trimmed part before it becomes the name. Otherwise the stripped
		/// name is kept untrimmed.
		/// </summary>
		private void NormalizeNode(TreeNode node)
		{	// update old "<?" and "<!" formats
			var name = node.GetName();
			string cleaned = string.Empty; int i;
			for (i=0; i< name.Length; i++)
			{	// normalize line
				if(name[i] != '<' && name[i] != '>')
					cleaned += name[i];
			}
			int pos = cleaned.IndexOf(StringTable.akd(-598029563));
			if (pos >= 0)
			{	// update old format <? </? and <! </!
				var rest = cleaned.Substring(pos).Trim();
				this.SetTitle(rest); node.SetName(cleaned.Substring(0, pos).Trim());
			}
			else node.SetName(cleaned);
		}
		/// <summary>
		/// Builds the result one character at a time: a character found in chars is replaced by the
		/// code at the same index in codes, and any other character is kept. CR and LF map to the
		/// same code, so they cannot be told apart after escaping.
		/// </summary>
		public string EscapeText(string text)
		{	// encode all string
			var result = string.Empty;
			int i, k;
			var chars = new char[] { '&', '<', '>', '\'', '\\', 'c', '\r', '\n', '\t' };
			var codes = new string[] { StringTable.akd(-598029552), StringTable.akd(-598029524), StringTable.akd(-598029511), StringTable.akd(-598029518), StringTable.akd(-598029375), StringTable.akd(-598176795), StringTable.akd(-598193052), StringTable.akd(-598193052), StringTable.akd(-598029348) };
			for (i=0; i<text.Length; i++)
			{
				bool done = false;
				for (k=0; k<chars.Length && !done; k++)
				{
					if (text[i] == chars[k])
					{	// encode
						result += codes[k]; done = true;
					}
				}
				if (!done) result += text[i];
			}
			return result;
		}
		/// <summary>
		/// Reverses only five codes, which share their StringTable ids with the first five entries
		/// of EscapeText's table, so both tables must stay index-aligned. Replacements run in table
		/// order over the whole string, so text produced by one replacement can be matched by a
		/// later code.
		/// </summary>
		public string UnescapeText(string text)
		{	// decode all string
			var plain = new string[] { StringTable.akd(-598186274), StringTable.akd(-598091643), StringTable.akd(-598091753), StringTable.akd(-598185155), StringTable.akd(-598205223) };
			var codes = new string[] { StringTable.akd(-598029552), StringTable.akd(-598029524), StringTable.akd(-598029511), StringTable.akd(-598029518), StringTable.akd(-598029375) };
			for (int i=0; i<codes.Length; i++)
			{
				if (text.IndexOf(codes[i]) >= 0)
					text = text.Replace(codes[i], plain[i]);
			}
			return text;
		}

		/// <summary>
		/// The marker is the same StringTable entry EscapeText uses for CR and LF. The name is cut
		/// before its first occurrence; without it, the whole name is returned and trimmedName is
		/// set to empty.
		/// </summary>
		private string TrimAtMarker(string name)
		{	// update old <! format
			var pos = name.IndexOf(StringTable.akd(-598193052));
			if (pos >= 0) this.trimmedName = name.Substring(0, pos); else this.trimmedName = string.Empty;
			return pos < 0 ? name : this.trimmedName;
		}
}
