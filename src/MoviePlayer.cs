/*
 * Starts a full-screen movie through a coroutine and exposes static flags that other code can
 * poll. IsWarmingUp holds for the first frame, and IsPlaying spans the PlayFullScreenMovie call.
 */
using System.Collections;
using                   UnityEngine;

public class MoviePlayer : MonoBehaviour
{
    public static bool IsWarmingUp { get; private set; }
    public static bool IsPlaying { get; private set; }
    public static bool WasError { get; private set; }



    public static Coroutine Play(string url, bool keepAspectRatio, Color backgroundColor, bool cancelable = false)
    {
        // Callers pass the path without its extension, because ".mp4" is always appended here.
        url += ".mp4";
        return Coroutines.Start(PlayMovie_Coroutine(
            url, keepAspectRatio, backgroundColor, cancelable), false);
    }


    private static IEnumerator PlayMovie_Coroutine(string url, bool keepAspectRatio, Color backgroundColor,
                                                   bool cancelable)
    {
        IsWarmingUp = true;
        IsPlaying = false;
        WasError = false;
        yield return null; // no point is showing anything yet because it's doing nothing at least for one frame

        IsWarmingUp = false;
        IsPlaying = true;
        // When cancelable, input stops the movie; otherwise no controls are shown. keepAspectRatio
        // picks fit, which letterboxes, over fill, which crops.
        var controlMode = cancelable ? FullScreenMovieControlMode.CancelOnInput : FullScreenMovieControlMode.Hidden;
        var scalingMode = keepAspectRatio ? FullScreenMovieScalingMode.AspectFit : FullScreenMovieScalingMode.AspectFill;
        Handheld.PlayFullScreenMovie(url, backgroundColor, controlMode, scalingMode);
        IsPlaying = false;
    }
}
