/*
 * Text and sprite references for a card, with copy constructors that build a fresh Image object
 * for every image slot.
 */
using UnityEngine;
using System;
using System.Collections;

public class Image {
	public string atlasName;
	public string spriteName;

	public Image(string atlasName, string spriteName) {
		this.atlasName = atlasName;
		this.spriteName = spriteName;
	}

	public Image (Image img) {
		// A null source leaves both names null, so copying a missing image yields an Image with
		// null names instead of null.
		if (img == null) {
			return;
		}

		this.atlasName = img.atlasName;
		this.spriteName = img.spriteName;
	}

	public static Image Create(Hashtable json) {
		if (json == null) {
			return null;
		}
		
		// A missing "atlas" or "sprite" key gives a null name.
		var atlasName = (string)json["atlas"];
		
		var spriteName = (string)json["sprite"];

		return new Image(atlasName, spriteName);
	}
}

public class Description {
	public String title = null;
	public String ribbon = null;
	public String subheader = null;
	public String body = null;
	public String footer = null;
	public Image image = null;

	public Description () {
	}

	public Description(Description description) {
		if (description == null) {
			return;
		}

		this.title = description.title;
		this.ribbon = description.ribbon;
		this.subheader = description.subheader;
		this.body = description.body;
		this.footer = description.footer;
		// Always creates a new Image, even when the source has none.
		this.image = new Image(description.image);
	}
}

public class CardDesctiption : Description {
	public Image front;
	public Image back;
	public Image flag;
	public Image flagMini;

	public CardDesctiption() {
	}

	public CardDesctiption(CardDesctiption description) : base(description) {
		// Checked again because the base constructor returns early on null, but this body still
		// runs.
		if (description == null) {
			return;
		}
		
		this.front = new Image(description.front);
		this.back = new Image(description.back);
		this.flag = new Image(description.flag);
		this.flagMini = new Image(description.flagMini);
	}
}
