using System;
using UnityEngine;

//ENABLE/DISABLE COMPONENT
//Make a field read-only in the inspector
public class DisabledAttribute : PropertyAttribute {
    /// <summary>
    /// A field read by whatever drawer handles this attribute.
    /// </summary>
    public bool active;
}


//HEADER-SEPERATION
public class HeaderSeperatedAttribute : PropertyAttribute {
    public readonly string title;

    ///<summary>Marks the property with a header at the top of the variable.</summary>
    public HeaderSeperatedAttribute() {
        title = string.Empty;
    }

    ///<summary>Marks the property with a header at the top of the variable.</summary>
    ///<param name="_title">Title for header</param>
    public HeaderSeperatedAttribute(string _title) {
        this.title = _title;
    }
}

//------------------------------------------------------------
// Usage:
// [InspectorButton("SpawnRandomUnit")]
// public int buttonOffset;
// ... Will create a button in the inspector that triggers "SpawnRandomUnit" when pressed.
//------------------------------------------------------------
[AttributeUsage(AttributeTargets.Field)]
public class InspectorButtonAttribute : PropertyAttribute {
    /// <summary>
    /// Static and writable, so changing it alters the width of attributes made afterwards.
    /// </summary>
    public static float kDefaultButtonWidth = 80;

    public readonly string MethodName;

    private float _buttonWidth = kDefaultButtonWidth;

    public InspectorButtonAttribute(string MethodName) {
        this.MethodName = MethodName;
    }

    public float ButtonWidth {
        get { return _buttonWidth; }
        set { _buttonWidth = value; }
    }
}

//MAKE A READ-ONLY FIELD
[AttributeUsage(AttributeTargets.Field)]
public class ReadOnlyAttribute : PropertyAttribute {
}


//TAG-SELECTION
[AttributeUsage(AttributeTargets.Field)]
public class TagSelectorAttribute : PropertyAttribute {
    /// <summary>
    /// Marker field for the tag picker drawer.
    /// </summary>
    public bool UseDefaultTagFieldDrawer = false;
}
