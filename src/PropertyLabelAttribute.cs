/*
 * Unity property attribute that carries a display label for a field.
 */
using UnityEngine;

public class PropertyLabelAttribute : PropertyAttribute {

	public string label;

	public PropertyLabelAttribute(string label) {
		this.label = label;
	}

}
