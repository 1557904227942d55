// Stand-in for the engine's UI components.
using System;

namespace UnityEngine.UI;

public class Text : Behaviour
{
    public string text = "";
    public Color color = Color.white;
}

public class Button : Behaviour
{
    public Action onClick;
}
