/*
 * Holds a named, optionally looping sequence of Frame objects keyed by position from 0 upward, and
 * builds one from an XML file. Load reads the root animation attributes, then each frame element
 * with its hb hitboxes and e events. It fills in a missing texture name from an earlier frame,
 * then asks ContentBank to load each frame's texture and outline. The timing helpers count each
 * frame as Duration + 1 ticks, which matches how AnimationHandler steps frames. Reverse and
 * GetReversed renumber the frames from back to front.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Linq;

namespace LanneRia
{
	public class Animation
	{
		public SortedList<int, Frame> Frames
        {
			get { return this.frames; }
			set { }
        }
		public string Name
        {
			get { return this.name; }
			set { }
        }
		public bool Loop
        {
			get { return this.loop; }
			set { }
        }

		/// <summary>
		/// After Load the keys run 0..Count-1. GetDuration, GetTimeToFrame and Load's texture loop
		/// index this list by key, so every key in that range has to exist.
		/// </summary>
		private SortedList<int, Frame> frames;

		private string name;

		private bool loop;

		public Animation(string name0)
		{
			this.name = name0;
			this.frames = new SortedList<int, Frame>();
		}

		/// <summary>
		/// Walks the frames in ascending key order and gives them keys and IDs counting down from
		/// Count-1. For example, three frames keyed 0, 1, 2 become keyed 2, 1, 0, which flips
		/// playback order.
		/// </summary>
		public void Reverse()
		{
			SortedList<int, Frame> sortedList = new SortedList<int, Frame>();
			int id = this.frames.Values.Count - 1;
			foreach(KeyValuePair<int, Frame> current in this.frames)
			{
				Frame frame = current.Value;
				frame.ID = id;
				sortedList.Add(id, frame);
				id--;
			}
			this.frames = sortedList;
		}

		/// <summary>
		/// Does the same renumbering as Reverse but returns the new list and leaves this.frames in
		/// place. The Frame objects are shared with this.frames, so their ID fields are rewritten
		/// anyway.
		/// </summary>
		public SortedList<int, Frame> GetReversed()
		{
			SortedList<int, Frame> sortedList = new SortedList<int, Frame>();
			int id = this.frames.Values.Count - 1;
			foreach(KeyValuePair<int, Frame> current in this.frames)
			{
				Frame frame = current.Value;
				frame.ID = id;
				sortedList.Add(id, frame);
				id--;
			}
			return sortedList;
		}

		/// <summary>
		/// Leaves frames null. In Load, only a length attribute on the root element creates a new
		/// list, and that attribute's value is never read.
		/// </summary>
		private void ClearAnim()
		{
			this.name = "";
			this.loop = false;
			this.frames = null;
		}

		/// <summary>
		/// pathtofile is joined directly to filename, so it has to end with its own separator.
		/// Attribute values that int.TryParse rejects leave the field at 0, and unknown attribute
		/// names are ignored.
		/// </summary>
		public static Animation Load(string filename, string pathtofile = "Content//")
		{
			var culture = System.Globalization.CultureInfo.InvariantCulture;
			string path = pathtofile + filename;
			string lastTxName = "";
			Animation animation = new Animation("");
			XDocument xDocument = XDocument.Load(path);
			XElement xElement = xDocument.Element("animation");
			animation.ClearAnim();
			foreach(XAttribute xAttribute in xElement.Attributes())
			{
				switch(xAttribute.Name.ToString())
				{
					case "name":
						animation.name = xAttribute.Value;
						break;
					case "loop":
						animation.loop = (xAttribute.Value == "true");
						break;
					case "length":
						animation.frames = new SortedList<int, Frame>();
						break;
				}
			}
			// Descendants finds frame elements at any depth, in document order. The list key is
			// this running count, while an ID attribute only sets Frame.ID.
			IEnumerable<XElement> frameElements = xDocument.Descendants("frame");
			int frameId = 0;
			foreach(XElement current in frameElements)
			{
				Frame frame = new Frame(frameId, "");
				foreach(XAttribute frameAttribute in current.Attributes())
				{
					int value = 0;
					int.TryParse(frameAttribute.Value, System.Globalization.NumberStyles.Any, culture, out value);
					switch(frameAttribute.Name.ToString())
					{
						case "ID":
							frame.ID = value;
							break;
						case "dur":
							frame.Duration = value;
							break;
						case "x":
							frame.OffSet_X = value;
							break;
						case "y":
							frame.OffSet_Y = value;
							break;
						case "w":
							frame.Width = value;
							break;
						case "h":
							frame.Height = value;
							break;
						case "ox":
							frame.Origin_X = value;
							break;
						case "oy":
							frame.Origin_Y = value;
							break;
						case "img":
							frame.TxName = frameAttribute.Value;
							if(!string.IsNullOrEmpty(frame.TxName))
							{
								lastTxName = frame.TxName;
							}
							break;
					}
				}
				IEnumerable<XElement> hitboxElements = current.Descendants("hb");
				foreach(XElement hitboxElement in hitboxElements)
				{
					int x = 0;
					int data = 0;
					int y = 0;
					int width = 0;
					int height = 0;
					foreach(XAttribute hitboxAttribute in hitboxElement.Attributes())
					{
						int value = 0;
						int.TryParse(hitboxAttribute.Value, System.Globalization.NumberStyles.Any, culture, out value);
						switch(hitboxAttribute.Name.ToString())
						{
							case "d":
								data = value;
								break;
							case "x":
								x = value;
								break;
							case "y":
								y = value;
								break;
							case "w":
								width = value;
								break;
							case "h":
								height = value;
								break;
						}
					}
					LanneRia.Colliders.Rect item = new LanneRia.Colliders.Rect(data, x, y, width, height, 0);
					frame.hitboxes.Add(item);
				}
				IEnumerable<XElement> eventElements = current.Descendants("e");
				foreach(XElement eventElement in eventElements)
				{
					// Slot 0 takes the nm attribute and slot 1 the arg attribute. A missing
					// attribute leaves its slot null, and FireEvent later receives that null.
					string[] ev = new string[2];
					foreach(XAttribute eventAttribute in eventElement.Attributes())
					{
						switch(eventAttribute.Name.ToString())
						{
							case "nm":
								ev[0] = eventAttribute.Value;
								break;
							case "arg":
								ev[1] = eventAttribute.Value;
								break;
						}
					}
					frame.events.Add(ev);
				}
				// A frame without img reuses the last non-empty img seen earlier. For example, a
				// frame with img a.png followed by two frames without img gives all three a.png,
				// while a first frame without img keeps an empty name.
				if(string.IsNullOrEmpty(frame.TxName))
				{
					frame.TxName = lastTxName;
				}
				// Keeps everything before the first dot, so sprites.run.png gives sprites.
				frame.TxNameWithoutExtension = frame.TxName.Split(new char[]
				{
					'.'
				})[0];
				animation.frames.Add(frameId, frame);
				frameId++;
			}
			// The Content// part is removed before pathtofile is handed to ContentBank as the
			// texture folder.
			if(pathtofile.Contains("Content//"))
			{
				pathtofile = FunctionDump.ReplacePattern(pathtofile, "Content//", "");
			}
			if(animation.frames.Count > 0)
			{
				for(int i = 0; i < animation.frames.Count; i++)
				{
					// TxNameWithoutExtension was already computed above from the name as it stood
					// before this .png replacement.
					animation.frames[i].TxName = FunctionDump.ReplacePattern(animation.frames[i].TxName, ".png", "");
					ContentBank.instance.LoadAnimationTexture(animation.frames[i].TxName, pathtofile);
					ContentBank.instance.LoadOutlineForTexture(animation.frames[i].TxName, animation.frames[i].TxName + "Outline");
				}
			}
			return animation;
		}

		/// <summary>
		/// Each frame is shown for Duration + 1 Animate ticks, so durations 3 and 5 give 4 + 6 =
		/// 10.
		/// </summary>
		public ushort GetDuration()
		{
			int total = 0;
			for(int i = 0; i < this.frames.Count; i++)
			{
				total += this.frames[i].Duration + 1;
			}
			return (ushort)total;
		}

		/// <summary>
		/// Counts the ticks before frame index frame starts, with the index capped at the frame
		/// count. With durations 3, 5, 2, GetTimeToFrame(2) is 4 + 6 = 10, any value above 3 gives
		/// the full 13, and zero or a negative value gives 0.
		/// </summary>
		public int GetTimeToFrame(int frame)
		{
			int total = 0;
			if(frame > this.frames.Count)
			{
				frame = this.frames.Count;
			}
			for(int i = 0; i < frame; i++)
			{
				total += this.frames[i].Duration + 1;
			}
			return (ushort)total;
		}
	}
}
