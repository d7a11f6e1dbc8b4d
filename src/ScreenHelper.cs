using UnityEngine;
// On newer Unity versions there's an issue where when changing the screensize, 
// the Screen.width/height values aren't updated, so we have to catch the origional ones, 
// and use those whenever nessercary.
public static class ScreenHelper {
    static float origionalDPI = -1;
    static int origionalScreenWidth = -1;
    static int origionalScreenHeight = -1;

    public static int OrigionalScreenWidth {
        get {
            if ( origionalScreenWidth == -1 ) {
                origionalScreenWidth = Screen.width;
            }
            return origionalScreenWidth;
        }
    }

    public static int OrigionalScreenHeight {
        get {
            if ( origionalScreenHeight == -1 ) {
                origionalScreenHeight = Screen.height;
            }
            return origionalScreenHeight;
        }
    }

    public static float OrigionalDPI {
        get {
            if ( origionalDPI == -1 ){
                origionalDPI = Screen.dpi;
            }
            return origionalDPI;
        }
    }

    public static void OverrideOrigionalScreenSizes( int width, int height, float dpi ) {
        origionalScreenWidth    = width;
        origionalScreenHeight   = height;
        origionalDPI            = dpi;
    }

    public static Vector2 GetScreenSizeCM( bool doRound = false ) {

        float xDPI = OrigionalDPI;
        float yDPI = OrigionalDPI;

        #if UNITY_ANDROID && !UNITY_EDITOR
        xDPI = DisplayMetricsAndroid.XDPI;
        yDPI = DisplayMetricsAndroid.YDPI;
        #endif

        if ( float.IsInfinity( xDPI ) || float.IsNaN( xDPI ) || float.IsInfinity( yDPI ) || float.IsNaN( yDPI ) ) {
            Debug.LogError( "GetScreenSizeCM error: Native Android XDPI & YDPI went wrong..." );
            xDPI = origionalDPI;
            yDPI = origionalDPI;
        }
        else {
            Debug.Log( "GetScreenSizeCM - DisplayMetricsAndroid succes. xdpi: " + xDPI + ", ydpi: " + yDPI );
        }

        float width_In_inch  = (float)OrigionalScreenWidth / xDPI;
        float width_In_cm   	= width_In_inch * 2.54f;

        float height_In_inch = (float)OrigionalScreenHeight / yDPI;
        float height_In_cm  		= height_In_inch * 2.54f;

        if ( doRound ) {
            width_In_cm     = Mathf.Round( width_In_cm * 10.0f ) / 10.0f;
            height_In_cm    = Mathf.Round( height_In_cm * 10.0f ) / 10.0f;
        }
        Debug.Log( "CalculatePhysicalSizeCompensation: " + width_In_cm + ", heightInCm: " + height_In_cm + ", xdpi: " + xDPI );
        return new Vector2( width_In_cm, height_In_cm );
    }

    public static float GetResolutionChangedRatio() {
        return (float)Screen.width / OrigionalScreenWidth;
    }
}
