// Stand-in for UISlicedSprite (NGUI 2.x): a sprite drawn nine-sliced; here just a sprite.
public class UISlicedSprite : UISprite
{
}
