using System;
using UnityEngine;

/// <summary>
/// Partial-name lookups lowercase both names and return the first state whose name contains the
/// given text, in the Animation component's enumeration order; the ByName setters need the exact,
/// case-sensitive name.
/// </summary>
public static class AnimationHelper
{
    /// <summary>
    /// Searches for an animation clip by the given partial string, sets the wrap mode, speed, and plays it.
    /// </summary>
    /// <param name="animation">The animation component with clips.</param>
    /// <param name="partialName">Part of the name of the animation clip.</param>
    /// <param name="mode">WrapMode to be set for the animation, should be set initially if changing the loop behavior</param>
    /// <param name="speed">Speed of animation playback.</param>
    /// <returns>The AnimationState of the found clip or null</returns>
    public static AnimationState PlayAnimationByPartialName(Animation animation, string partialName,
                                                            WrapMode mode = WrapMode.Default, float speed = 1.0f, PlayMode playMode = PlayMode.StopSameLayer) {
        string clipName = FindAnimationClipNameByPartialName(animation, partialName);
        if (!string.IsNullOrEmpty(clipName)) {
            // Speed is applied before Play, and the clip only plays when a name matched; otherwise
            // null is returned.
            AnimationState state = SetAnimationSpeedByName(animation, clipName, speed);
            // WrapMode.Default means keep the state's current wrap mode rather than overwrite it.
            if (mode != WrapMode.Default && state != null) {
                state.wrapMode = mode;
            }
            animation.Play(clipName, playMode);
            return state;
        }

        return null;
    }

    /// <summary>
    /// Plays the first available animation clip on the animation component.
    /// </summary>
    /// <param name="animation">The animation component with clips.</param>
    /// <param name="mode">WrapMode to be set for the animation, should be set initially if changing the loop behavior.</param>
    /// <param name="speed">Speed of animation playback.</param>
    /// <returns>The clip name played or null if nothing found or an error occured.</returns>
    public static string PlayFirstAvailableAnimation(Animation animation, WrapMode mode = WrapMode.Default, float speed = 1.0f)
    {
        if (animation == null || animation.GetClipCount() == 0)
            return null;

        // The loop returns on its first pass, so only the first enumerated state is configured and
        // played.
        foreach (AnimationState state in animation)
        {
            if (mode != WrapMode.Default) {
                state.wrapMode = mode;
            }
            state.speed = speed;

            // Play without a PlayMode uses the default, which stops other clips on the same layer.
            animation.Play(state.name);
            return state.name;
        }

        return null;
    }

    /// <summary>
    /// Blends an animation clip to the targetWeight by the given partial string and sets the speed.
    /// </summary>
    /// <param name="animation">The animation component with clips.</param>
    /// <param name="partialName">Part of the name of the animation clip in a blend tree structure.</param>
    /// <param name="speed">Speed of animation playback.</param>
    /// <param name="targetWeight">Target blend weight for the clip.</param>
    /// <param name="fadeLength">Time how long it should take to blend to target weight.</param>
    /// <returns>The AnimationState of the found clip or null</returns>
    public static AnimationState BlendAnimationByPartialName(Animation animation, string partialName,
                                                             float speed = 1.0f, float targetWeight = 1.0f, float fadeLength = 0.3f, AnimationBlendMode blendMode = AnimationBlendMode.Blend)
    {
        string clipName = FindAnimationClipNameByPartialName(animation, partialName);
        // Both setters ignore a null or empty name, so they can run before the match check.
        SetAnimationSpeedByName(animation, clipName, speed);
        SetBlendmodeByName(animation, clipName, blendMode);

        if (!string.IsNullOrEmpty(clipName))
        {
            // Blend moves this clip's weight toward targetWeight over fadeLength seconds without
            // stopping other clips.
            animation.Blend(clipName, targetWeight, fadeLength);
        }

        return animation[clipName];
    }

    /// <summary>
    /// Crossfades an animation clip by the given partial string and sets the speed.
    /// </summary>
    /// <param name="animation">The animation component with clips.</param>
    /// <param name="partialName">Part of the name of the animation clip.</param>
    /// <param name="speed">Speed of animation playback.</param>
    /// <param name="fadeLength">Time how long the crossfading should take.</param>
    /// <returns>The AnimationState of the found clip or null</returns>
    public static AnimationState CrossfadeAnimationByPartialName(Animation animation, string partialName,
                                                                 float speed = 1.0f, float fadeLength = 0.3f, PlayMode playMode = PlayMode.StopSameLayer)
    {
        string clipName = FindAnimationClipNameByPartialName(animation, partialName);
        SetAnimationSpeedByName(animation, clipName, speed);

        if (!string.IsNullOrEmpty(clipName))
        {
            // Unlike Blend, CrossFade fades out other clips according to playMode.
            animation.CrossFade(clipName, fadeLength, playMode);
        }

        return animation[clipName];
    }

    /// <summary>
    /// Rewinds an animation clip by the given partial string.
    /// </summary>
    /// <param name="animation">The animation component with clips.</param>
    /// <param name="partialName">Part of the name of the animation clip.</param>
    public static void RewindAnimationByPartialName(Animation animation, string partialName, PlayMode playMode = PlayMode.StopSameLayer)
    {
        if (animation == null)
            return;

        string clipName = FindAnimationClipNameByPartialName(animation, partialName);
        if (!string.IsNullOrEmpty(clipName))
        {
            animation.Rewind(clipName);
        }
    }
    /// <summary>
    /// Returns the found animation state name corresponding to the given partial string.
    /// </summary>
    /// <param name="animation">The animation component with clips.</param>
    /// <param name="partialName">Part of the name of the animation clip.</param>
    /// <returns>The found animation clip name or null.</returns>
    public static string FindAnimationClipNameByPartialName(Animation animation, string partialName)
    {
        // An empty partial name would be contained in every name, so it is rejected here and never
        // matches.
        if (animation == null || string.IsNullOrEmpty(partialName))
            return null;

        //Find the specified animation clip.
        partialName = partialName.ToLower();
        foreach (AnimationState state in animation)
        {
            // First match wins: "walk" matches both "Walk" and "WalkFast", and whichever is
            // enumerated first is used.
            if (state.name.ToLower().Contains(partialName))
            {
                return state.name;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the found animation clip corresponding to the given partial string.
    /// </summary>
    /// <param name="animation">The animation component with clips.</param>
    /// <param name="partialName">Part of the name of the animation clip.</param>
    /// <returns>The found animation clip or null.</returns>
    public static AnimationClip FindAnimationClipByPartialName(Animation animation, string partialName)
    {
        if (animation == null || string.IsNullOrEmpty(partialName))
            return null;

        //Find the specified animation clip.
        partialName = partialName.ToLower();
        foreach (AnimationState state in animation)
        {
            if (state.name.ToLower().Contains(partialName))
            {
                return state.clip;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the animation duration (length) by the given partial string.
    /// </summary>
    /// <param name="animation">The Animation component with clips.</param>
    /// <param name="partialName">Part of the name of the animation clip.</param>
    /// <returns>The duration of the animation or -1f if nothing found or an error occured.</returns>
    public static float GetDurationByPartialName(Animation animation, string partialName = null)
    {
        if (animation == null || animation.GetClipCount() == 0)
            return -1f;

        //Find the specified animation clip.
        string clipName = FindAnimationClipNameByPartialName(animation, partialName);

        if (string.IsNullOrEmpty(clipName))
            return -1f;

        // The length is read from the state found by the partial lookup, so it is the first
        // match's length.
        return animation[clipName].length;
    }

    /// <summary>
    /// Returns the animation duration (length) by the given AnimationClip name.
    /// </summary>
    /// <param name="animation">The Animation component with clips.</param>
    /// <param name="name">The name of the AnimationClip.</param>
    /// <returns>The duration of the animation or -1f if nothing found or an error occured.</returns>
    public static float GetDurationByName(Animation animation, string name)
    {
        if (animation == null || animation.GetClipCount() == 0)
            return -1f;

        // Any exception thrown while reading the length is turned into -1, the same value used for
        // a missing component or no clips.
        try {
            return animation[name].length;
        } catch { return -1f; }
    }

    /// <summary>
    /// Sets the speed of the found animation clip by a given partial string.
    /// </summary>
    /// <param name="animation">The animation component with clips.</param>
    /// <param name="partialName">Part of the name of the animation clip.</param>
    /// <param name="speed">Speed of animation playback.</param>
    /// <returns>The found animation clip state or null.</returns>
    public static AnimationState SetAnimationSpeedByPartialName(Animation animation, string partialName, float speed)
    {
        // The partial match is resolved once here and passed on to the exact-name setter.
        string name = FindAnimationClipNameByPartialName(animation, partialName);
        return SetAnimationSpeedByName(animation, name, speed);
    }

    /// <summary>
    /// Sets the speed of the found animation clip.
    /// </summary>
    /// <param name="animation">The animation component with clips.</param>
    /// <param name="clipName">The exact clip name.</param>
    /// <param name="speed">Speed of animation playback.</param>
    /// <returns>The found animation clip state or null.</returns>
    public static AnimationState SetAnimationSpeedByName(Animation animation, string clipName, float speed)
    {
        if (animation == null || string.IsNullOrEmpty(clipName))
            return null;

        //Find the specified animation clip.
        foreach (AnimationState state in animation)
        {
            // Only the first state with this exact name is changed.
            if (state.name == clipName)
            {
                state.speed = speed;
                return state;
            }
        }

        return null;
    }

    /// <summary>
    /// Sets the blendmode of an animation clip by the given partial string.
    /// </summary>
    /// <param name="animation">The animation component with clips.</param>
    /// <param name="partialName">Part of the name of the animation clip.</param>
    /// <param name="blendMode">The AniamtionBlendMode.</param>
    public static void SetBlendmodeByPartialName(Animation animation, string partialName, AnimationBlendMode blendMode)
    {
        string name = FindAnimationClipNameByPartialName(animation, partialName);
        SetBlendmodeByName(animation, name, blendMode);
    }
    /// <summary>
    /// Sets the blendmode of the found animation clip.
    /// </summary>
    /// <param name="animation">The animation component with clips.</param>
    /// <param name="clipName">The exact clip name.</param>
    /// <param name="blendMode">The AniamtionBlendMode.</param>
    public static void SetBlendmodeByName(Animation animation, string clipName, AnimationBlendMode blendMode)
    {
        if (animation == null || string.IsNullOrEmpty(clipName))
            return;

        //Find the specified animation clip.
        foreach (AnimationState state in animation)
        {
            if (state.name == clipName)
            {
                state.blendMode = blendMode;
                // Stops at the first exact match, like the speed setter.
                break;
            }
        }
    }

    /// <summary>
    /// Sets the WrapMode of the found animation clip by a given partial string.
    /// </summary>
    /// <param name="animation">The animation component with clips.</param>
    /// <param name="partialName">Part of the name of the animation clip.</param>
    public static void SetWrapModeByPartialName(Animation animation, string partialName, WrapMode wrapMode)
    {
        string name = FindAnimationClipNameByPartialName(animation, partialName);
        SetWrapModeByName(animation, name, wrapMode);
    }
    /// <summary>
    /// Sets the WrapMode of the found animation clip.
    /// </summary>
    /// <param name="animation">The animation component with clips.</param>
    /// <param name="clipName">The exact clip name.</param>
    public static void SetWrapModeByName(Animation animation, string clipName, WrapMode wrapMode)
    {
        if (animation == null || string.IsNullOrEmpty(clipName))
            return;

        //Find the specified animation clip.
        foreach (AnimationState state in animation)
        {
            if (state.name == clipName)
            {
                state.wrapMode = wrapMode;
                break;
            }
        }
    }
}
