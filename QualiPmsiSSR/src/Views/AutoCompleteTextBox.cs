/*
 * Provides a text entry with a column of clickable suggestions drawn from a code-to-label
 * dictionary. Every change of the text rebuilds the column. Input of 3 to 7 characters lists codes
 * that start with it; otherwise, or when nothing matches, a "Rechercher" link is offered that
 * searches the labels instead. Clicking or focusing a suggestion writes "code - label" into the
 * entry.
 */
using System;
using System.Collections.Generic;
using Xwt;

namespace QualiPmsiSSR.Views
{
	/// <summary>
	/// Auto complete text box.
	/// </summary>
	public class AutoCompleteTextBox : Xwt.VBox
	{
		
		#region Public fields
		
		/// <summary>
		/// Saisie du texte.
		/// </summary>
		public TextEntry TextEntry;
		
		#endregion
		
		#region Private fields
		
		private VBox box;
		private Dictionary<string,string> suggestions;
		
		#endregion
		
		#region Constructors
		
		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="autocompletion">Suggestions.</param>
		public AutoCompleteTextBox(Dictionary<string,string> autocompletion)
		{
			TextEntry = new TextEntry();
			box = new Xwt.VBox();
			suggestions = autocompletion;
			// Zero spacing keeps the suggestions tight under the entry.
			Spacing = box.Spacing = 0;

			TextEntry.Changed+= onTextChanged;
			PackStart(TextEntry);
			PackStart(box);
		}
		
		#endregion
		
		#region Events
		
		private void onTextChanged(object sender,EventArgs args)
		{
			box.Clear();
			
			// Suggestions appear only from three characters on, and never once the text holds " -
			// ", which every chosen suggestion does.
			if(TextEntry.Text.Length > 2 && TextEntry.Text.Contains(" - ") == false)
			{
				LinkLabel label = null;
				
				// Prefix matching runs only for 3 to 7 characters. From 8 on, label stays null and
				// only the search link is added.
				if(TextEntry.Text.Length < 8)
				{
					string txt = TextEntry.Text.ToUpper();
					// This assumes about six pixels per character: a 300-wide entry gives 300/6 =
					// 50 characters.
					int maxSize = (int)TextEntry.Size.Width/6;
					// A single space as the starting value skips nothing, unless a key itself
					// starts with a space.
					string alreadyDone = " ";
					foreach (KeyValuePair<string, string> suggestion in suggestions) {
						if(suggestion.Key.StartsWith(txt) && suggestion.Key.StartsWith(alreadyDone) == false)
						{
							label = new LinkLabel();
							label.TooltipText = suggestion.Key + " - " + suggestion.Value;
							// Above 50 characters, both ends are kept around an ellipsis. For
							// example, maxSize 60 keeps the first 30 and the last 30 characters.
							// Otherwise the text is cut to maxSize - 2 characters and an ellipsis
							// is added.
							if(label.TooltipText.Length > maxSize)
							{
	                            if (maxSize > 50)
	                            {
	                                int size = maxSize / 2;
	                                label.Text = label.TooltipText.Substring(0, size) + "…" + label.TooltipText.Substring(label.TooltipText.Length - size);
	                            }
	                            else
	                                label.Text = label.TooltipText.Substring(0, maxSize - 2) + "…";
	                        }
	                        else
	                            label.Text = label.TooltipText;
							label.GotFocus += onLinkClicked;
							label.ButtonPressed+= onLinkClicked;
							box.PackStart(label);
							// For inputs under five characters, the prefix one character longer
							// than the input is recorded, and later codes starting with it are
							// skipped. For example, after "A01" lists "A010", a code "A0100" is
							// skipped while "A011" is listed. A '+' at that position widens the
							// prefix by one more character.
							if(suggestion.Key.Length > txt.Length && txt.Length < 5)
							{
								if(suggestion.Key[txt.Length] == '+') alreadyDone = suggestion.Key.Substring(0,txt.Length+2);
								else alreadyDone = suggestion.Key.Substring(0,txt.Length+1);
							}
						}
					}
				}
				// A null label means no code matched, or the input was 8 or more characters long.
				if(label == null)
				{
					label = new LinkLabel("Rechercher");
					label.GotFocus+= onSearchLinkClicked;
					label.ButtonPressed+= onSearchLinkClicked;
					box.PackStart(label);
				}
				// The bottom margin goes on the last label added, separating the column from what
				// follows.
				label.MarginBottom = 7;
			}
		}	
		
		/// <summary>
		/// Matches labels that contain the text as typed, fully upper-cased, or with only its first
		/// letter capitalised. For example, "fracture" also finds "FRACTURE" and "Fracture".
		/// </summary>
		private void onSearchLinkClicked(object sender,EventArgs args)
		{
			box.Clear();
			string txt = TextEntry.Text.ToUpper();
			string txt2 = TextEntry.Text[0].ToString().ToUpper() + TextEntry.Text.Substring(1);
			int maxSize = (int)TextEntry.Size.Width/6;
			LinkLabel label = null;
			int index = 0;
			foreach (KeyValuePair<string, string> suggestion in suggestions) {
				if(suggestion.Value.Contains(TextEntry.Text) || suggestion.Value.Contains(txt) || suggestion.Value.Contains(txt2))
				{
					// At most 25 matches are listed. The 26th is replaced by " . . ." and the
					// method returns early, so the margin line below is skipped.
					if((++index) == 26) {
						Xwt.Label points = new Label(" . . .");
						points.MarginBottom = 9;
						box.PackStart(points);
						return;
					}
					label = new LinkLabel();
					label.TooltipText = suggestion.Key + " - " + suggestion.Value;
					if(label.TooltipText.Length > maxSize)
					{
                            if (maxSize > 50)
                            {
                                int size = maxSize / 2;
                                label.Text = label.TooltipText.Substring(0, size) + "…" + label.TooltipText.Substring(label.TooltipText.Length - size);
                            }
                            else
                                label.Text = label.TooltipText.Substring(0, maxSize - 2) + "…";
                        }
                        else
                            label.Text = label.TooltipText;
					label.GotFocus+= onLinkClicked;
					label.ButtonPressed+= onLinkClicked;
					box.PackStart(label);
				}
			}
			if(label != null) label.MarginBottom = 7;
		}
		
		private void onLinkClicked(object sender,EventArgs args)
		{
			LinkLabel label = (LinkLabel) sender;
			// The full tooltip text, not the possibly shortened label text, goes into the entry.
			TextEntry.Text = label.TooltipText;
		}
		
		#endregion
	}
}
