// Stand-in for Valheim's Hoverable: something that shows a text when looked at.
public interface Hoverable
{
    string GetHoverText();
}
