// Stand-in for Valheim's Interactable: something the player can use.
public interface Interactable
{
    bool Interact(Humanoid user, bool hold, bool alt);
}
