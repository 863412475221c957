namespace CydeTia.Util.SmartParams
{
    /// <summary>  Difference type.  </summary>
    public enum ParamDeltaType : byte
    {
        /// <summary>  Step difference.  </summary>
        Step,
        /// <summary>  Lerp.  </summary>
        Lerp,
        /// <summary>  Ease difference.  </summary>
        Ease,
        /// <summary>  Waveform difference.  </summary>
        Wave,
        /// <summary> Spline.  </summary>
        Spline,
        /// <summary> Control.  </summary>
        Control
    }
}
