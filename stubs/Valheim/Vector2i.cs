// Stand-in for Valheim's Vector2i: a grid position in an inventory.
public struct Vector2i
{
    public int x, y;

    public Vector2i(int x, int y)
    {
        this.x = x;
        this.y = y;
    }
}
