// Stand-in for UIFilledSprite (NGUI 2.x): a sprite drawn partly filled; here just a sprite.
public class UIFilledSprite : UISprite
{
}
