// Stand-in for DOTween's enums (DG.Tweening): Ease, LoopType and RotateMode, the members the game names.
namespace DG.Tweening
{
    public enum Ease
    {
        Linear,
        OutQuad,
        InOutQuad,
        InCubic,
        OutCubic,
        InOutCubic,
        InExpo,
        OutExpo,
        InBack,
        OutBack
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public enum RotateMode
    {
        Fast
    }
}
