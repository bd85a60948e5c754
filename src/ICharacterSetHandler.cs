using DialogueSystem;

/// <summary>
/// Shows whatever a chosen dialogue character brings (name, icons, info).
/// </summary>
public interface ICharacterSetHandler
{
    void SetCharacter(DialogueCharacter character);
}
