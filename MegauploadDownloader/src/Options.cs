using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Megaupload_Downloader.Properties;

namespace Megaupload_Downloader
{
	/// <summary>
	/// The settings dialog: one group for the program (from the prototype XML) and one for each
	/// plugin that has options. The XML is that of OptionType.getOptions: an options element
	/// (tag) holding area elements (text), scrolldown elements (name) with element children
	/// (checked) and checker elements (name, checked).
	/// </summary>
	public class Options : Controls.MDForm
	{
		/// <summary>
		/// The controls built from one options element: a CheckBox per checker and a ComboBox per
		/// scrolldown, each named after its option.
		/// </summary>
		public class Group : GroupBox
		{
			public readonly FlowLayoutPanel Items = new FlowLayoutPanel();

			public Group(string text)
			{
				Text = text;
				AutoSize = true;
				AutoSizeMode = AutoSizeMode.GrowAndShrink;
				Items.FlowDirection = FlowDirection.TopDown;
				Items.AutoSize = true;
				Items.WrapContents = false;
				Items.Location = new Point(6, 18);
				Controls.Add(Items);
			}
		}

		private readonly Group main;
		private readonly Dictionary<Group, OptionType> pluginGroups = new Dictionary<Group, OptionType>();

		public Options(XmlDocument prototype)
		{
			Text = Program.Lang["Options"];
			Size = new Size(460, 520);
			FlowLayoutPanel groups = new FlowLayoutPanel();
			groups.FlowDirection = FlowDirection.TopDown;
			groups.WrapContents = false;
			groups.AutoScroll = true;
			groups.Dock = DockStyle.Fill;
			main = getGroup(prototype.DocumentElement);
			// The prototype gives the layout; the values shown are the current settings.
			foreach (Control c in options(main))
			{
				if (c is CheckBox)
					((CheckBox)c).Checked = (bool)Settings.Default[c.Name];
				else
					((ComboBox)c).SelectedItem = Settings.Default[c.Name].ToString();
			}
			groups.Controls.Add(main);
			foreach (object plugin in new HashSet<object>(Program.downloadCatchers.Values))
				if (plugin is OptionType)
				{
					XmlDocument xml = new XmlDocument();
					xml.LoadXml(((OptionType)plugin).getOptions());
					Group g = getGroup(xml.DocumentElement);
					pluginGroups.Add(g, (OptionType)plugin);
					groups.Controls.Add(g);
				}
			Button ok = new Button();
			ok.Text = Program.Lang["OK"];
			ok.Click += delegate { Save(); Close(); };
			Button cancel = new Button();
			cancel.Text = Program.Lang["Cancel"];
			cancel.Click += delegate { Close(); };
			FlowLayoutPanel buttons = new FlowLayoutPanel();
			buttons.FlowDirection = FlowDirection.RightToLeft;
			buttons.Dock = DockStyle.Bottom;
			buttons.Height = 32;
			buttons.Controls.Add(cancel);
			buttons.Controls.Add(ok);
			Controls.Add(groups);
			Controls.Add(buttons);
			AcceptButton = ok;
			CancelButton = cancel;
		}

		/// <summary>
		/// Writes the program's group back to Settings by name, and each plugin's group to its plugin.
		/// </summary>
		public void Save()
		{
			foreach (KeyValuePair<string, object> option in GetGroupOptions(main))
				Settings.Default[option.Key] = Convert.ChangeType(option.Value, Settings.Default[option.Key].GetType());
			Settings.Default.Save();
			foreach (KeyValuePair<Group, OptionType> plugin in pluginGroups)
				plugin.Value.setOptions(GetGroupOptions(plugin.Key));
		}

		public static Group getGroup(XmlNode options)
		{
			Group g = new Group(options.Attributes["tag"].Value);
			addItems(options, g.Items);
			return g;
		}

		private static void addItems(XmlNode parent, Control to)
		{
			foreach (XmlNode node in parent.ChildNodes)
			{
				if (node.Name == "area")
				{
					Group area = new Group(node.Attributes["text"].Value);
					addItems(node, area.Items);
					to.Controls.Add(area);
				}
				else if (node.Name == "checker")
				{
					CheckBox check = new CheckBox();
					check.Name = node.Attributes["name"].Value;
					check.Text = Program.Lang[check.Name];
					check.AutoSize = true;
					check.Checked = node.Attributes["checked"].Value == "true";
					to.Controls.Add(check);
				}
				else if (node.Name == "scrolldown")
				{
					ComboBox choice = new ComboBox();
					choice.Name = node.Attributes["name"].Value;
					choice.DropDownStyle = ComboBoxStyle.DropDownList;
					choice.Width = 200;
					foreach (XmlNode element in node.SelectNodes("element"))
					{
						choice.Items.Add(element.InnerText);
						if (element.Attributes["checked"].Value == "true")
							choice.SelectedIndex = choice.Items.Count - 1;
					}
					Label label = new Label();
					label.Text = Program.Lang[choice.Name];
					label.AutoSize = true;
					to.Controls.Add(label);
					to.Controls.Add(choice);
				}
			}
		}

		private static List<Control> options(Control c)
		{
			List<Control> found = new List<Control>();
			foreach (Control child in c.Controls)
			{
				if (child is CheckBox || child is ComboBox)
					found.Add(child);
				found.AddRange(options(child));
			}
			return found;
		}

		/// <summary>
		/// Option name to value: a checker gives its bool, a scrolldown the text of its choice.
		/// </summary>
		public static Dictionary<string, object> GetGroupOptions(Group g)
		{
			Dictionary<string, object> values = new Dictionary<string, object>();
			foreach (Control c in options(g))
			{
				if (c is CheckBox)
					values[c.Name] = ((CheckBox)c).Checked;
				else
					values[c.Name] = ((ComboBox)c).SelectedItem as string;
			}
			return values;
		}
	}
}
