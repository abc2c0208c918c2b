/// <summary>
/// Six round states with Default first, so an unset Orientation reads as Default.
/// </summary>
public enum Orientation { Default, Ready, Correct, Pass, TimeUp, Wrong }
