using System;

namespace PRIDALIN {
	/// <summary>
	/// A link that a news entry lists under its text: the token of its caption and the address it
	/// opens.
	/// </summary>
	[Serializable]
	public class TinyLink {
		public string textToken;
		public string url;

		/// <summary>
		/// The caption in the current language; a link without a token shows its address.
		/// </summary>
		public string Text {
			get { return string.IsNullOrEmpty(textToken) ? url : TinyLoc.GetText(textToken); }
		}
	}
}
