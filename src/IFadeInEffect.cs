/// <summary>
/// An effect that FadeInEffectPlayer runs: Length seconds long.
/// </summary>
public interface IFadeInEffect
{
    float Length { get; set; }
    void init();
    void play();
    void stop();
}
