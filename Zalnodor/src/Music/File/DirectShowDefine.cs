/*
 * Declares managed counterparts of DirectShow COM types, namely seeking flag enums, a filter state
 * enum, two parameter structs and several COM interfaces, with no logic of its own. In these
 * ComImport interfaces each method maps to a vtable slot in declaration order, so members must
 * stay in native order. None uses PreserveSig, so a failing HRESULT surfaces as a COMException.
 */
using System;
using System.Runtime.InteropServices;

namespace Zalnodor.Music.File
{
   #region Enums
   /// <summary>
   /// Each capability is a single bit, so a reported value is tested with a bitwise AND; for
   /// example 0x0029 holds CanSeekAbsolute, CanGetCurrentPos and CanGetDuration.
   /// </summary>
   [Flags]
   public enum AMSeekingSeekingCapabilities : int
   {
      None = 0,
      CanSeekAbsolute = 0x0001,
      CanSeekForwards = 0x0002,
      CanSeekBackwards = 0x0004,
      CanGetCurrentPos = 0x0008,
      CanGetStopPos = 0x0010,
      CanGetDuration = 0x0020,
      CanPlayBackwards = 0x0040,
      CanDoSegments = 0x0080,
      Source = 0x0100,
   }

   /// <summary>
   /// The low two bits hold one positioning mode, not independent flags: IncrementalPositioning
   /// 0x03 equals PositioningBitsMask and overlaps both other modes, so the mode is read as value
   /// &amp; PositioningBitsMask and compared for equality; 0x05 masks to 0x01, absolute positioning
   /// with SeekToKeyFrame. The remaining values are single bits above the mask.
   /// </summary>
   [Flags]
   public enum AMSeekingSeekingFlags : int
   {
      NoPositioning = 0x00,
      AbsolutePositioning = 0x01,
      RelativePositioning = 0x02,
      IncrementalPositioning = 0x03,
      PositioningBitsMask = 0x03,
      SeekToKeyFrame = 0x04,
      ReturnTime = 0x08,
      Segment = 0x10,
      NoFlush = 0x20,
   }

   /// <summary>
   /// The integer values must match the native filter states, since they cross the interop boundary
   /// as plain ints.
   /// </summary>
   public enum FILTER_STATE : int
   {
      State_Stopped = 0,
      State_Paused = 1,
      State_Running = 2,
   }
   #endregion

   #region Structs
   [StructLayout(LayoutKind.Sequential, Pack = 4)]
   public struct DEXTER_PARAM
   {
      [MarshalAs(UnmanagedType.BStr)]
      public string Name;
      public int dispID;
      public int nValues;
   }

   /// <summary>
   /// UnmanagedType.Struct on an object field marshals it as a VARIANT; Pack = 8 lets the 64-bit rt
   /// take its natural alignment after it.
   /// </summary>
   [StructLayout(LayoutKind.Sequential, Pack = 8)]
   public struct DEXTER_VALUE
   {
      [MarshalAs(UnmanagedType.Struct)]
      public object v;
      public long rt;
      public uint dwInterp;
   }
   #endregion

   #region Interfaces
   /// <summary>
   /// A dual interface: each property getter repeats its property's DispId so late-bound callers
   /// reach the same member as vtable callers.
   /// </summary>
   [ComImport]
   [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
   [Guid("56A868B9-0AD4-11CE-B03A-0020AF0BA770")]
   public interface IAMCollection
   {
      [DispId(1610743808)]
      int Count
      {
         [DispId(1610743808)]
         get;
      }

      /// <summary>
      /// Item hands back the element as a raw IUnknown in ppUnk, which must be cast to a specific
      /// interface before use.
      /// </summary>
      [DispId(1610743809)]
      void Item([In] int lItem, [MarshalAs(UnmanagedType.IUnknown)] out object ppUnk);

      [DispId(1610743810)]
      object _NewEnum
      {
         [DispId(1610743810)]
         [return: MarshalAs(UnmanagedType.IUnknown)]
         get;
      }
   }

   [ComImport]
   [Guid("670D1D20-A068-11D0-B3F0-00AA003761C5")]
   [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
   public interface IAMCopyCaptureFileProgress
   {
      void Progress([In] int iProgress);
   }

   [ComImport]
   [Guid("E43E73A2-0EFA-11D3-9601-00A0C9441E20")]
   [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
   public interface IAMErrorLog
   {
      /// <summary>
      /// pExtraInfo goes by reference as a VARIANT marked In, so the marshaler copies it in only.
      /// </summary>
      void LogError(int Severity, [MarshalAs(UnmanagedType.BStr)] string pErrorString, int ErrorCode, int hresult, [In] [MarshalAs(UnmanagedType.Struct)] ref object pExtraInfo);
   }

   [ComImport]
   [Guid("963566DA-BE21-4EAF-88E9-35704F8F52A1")]
   [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
   public interface IAMSetErrorLog
   {
      [DispId(1610678272)]
      IAMErrorLog ErrorLog
      {
         // The getter is declared before the setter, which keeps the two accessors in their native
         // vtable order.
         [return: MarshalAs(UnmanagedType.Interface)]
         get;
         [param: In]
         [param: MarshalAs(UnmanagedType.Interface)]
         set;
      }
   }

   [ComImport]
   [Guid("BC9BCF80-DCD2-11D2-ABF6-00A0C905F375")]
   [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
   public interface IAMStats
   {
      [DispId(1610743808)]
      void Reset();

      [DispId(1610743809)]
      int Count
      {
         [DispId(1610743809)]
         get;
      }

      [DispId(1610743810)]
      void GetValueByIndex([In] int lIndex, [MarshalAs(UnmanagedType.BStr)] out string szName, out int lCount, out double dLast, out double dAverage, out double dStdDev, out double dMin, out double dMax);

      [DispId(1610743811)]
      void GetValueByName([In] [MarshalAs(UnmanagedType.BStr)] string szName, out int lIndex, out int lCount, out double dLast, out double dAverage, out double dStdDev, out double dMin, out double dMax);

      [DispId(1610743812)]
      void GetIndex([In] [MarshalAs(UnmanagedType.BStr)] string szName, [In] int lCreate, out int plIndex);

      [DispId(1610743813)]
      void AddValue([In] int lIndex, [In] double dValue);
   }

   [ComImport]
   [Guid("78530B74-61F9-11D2-8CAD-00A024580902")]
   [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
   public interface IAMTimeline
   {
      void CreateEmptyNode([MarshalAs(UnmanagedType.Interface)] out IAMTimelineObj ppObj, [ComAliasName("DesWrapper.TIMELINE_MAJOR_TYPE")] TIMELINE_MAJOR_TYPE type);
      void AddGroup([MarshalAs(UnmanagedType.Interface)] IAMTimelineObj pGroup);
      void RemGroupFromList([MarshalAs(UnmanagedType.Interface)] IAMTimelineObj pGroup);
      void GetGroup([MarshalAs(UnmanagedType.Interface)] out IAMTimelineObj ppGroup, int WhichGroup);
      /// <summary>
      /// Getters such as GetGroupCount take ref rather than out, so C# requires the caller to
      /// assign the variable before passing it.
      /// </summary>
      void GetGroupCount(ref int pCount);
      void ClearAllGroups();
      void GetInsertMode(ref int pMode);
      void SetInsertMode(int Mode);
      void EnableTransitions(int fEnabled);
      void TransitionsEnabled(ref int pfEnabled);
      void EnableEffects(int fEnabled);
      void EffectsEnabled(ref int pfEnabled);
      void SetInterestRange(long Start, long Stop);
      void GetDuration(ref long pDuration);
      void GetDuration2(ref double pDuration);
      void SetDefaultFPS(double FPS);
      void GetDefaultFPS(ref double pFPS);
      void IsDirty(ref int pDirty);
      void GetDirtyRange(ref long pStart, ref long pStop);
      void GetCountOfType(int Group, ref int pVal, ref int pValWithComps, [ComAliasName("DesWrapper.TIMELINE_MAJOR_TYPE")] TIMELINE_MAJOR_TYPE MajorType);
      void ValidateSourceNames(int ValidateFlags, [MarshalAs(UnmanagedType.Interface)] IMediaLocator pOverride, [ComAliasName("DesWrapper.LONG_PTR")] int NotifyEventHandle);
      void SetDefaultTransition(ref Guid pGuid);
      void GetDefaultTransition(ref Guid pGuid);
      void SetDefaultEffect(ref Guid pGuid);
      void GetDefaultEffect(ref Guid pGuid);
      void SetDefaultTransitionB([MarshalAs(UnmanagedType.BStr)] string pGuid);
      /// <summary>
      /// The B variants exchange the transition or effect GUID as a BSTR string instead of a Guid
      /// passed by reference.
      /// </summary>
      [return: MarshalAs(UnmanagedType.BStr)]
      string GetDefaultTransitionB();
      void SetDefaultEffectB([MarshalAs(UnmanagedType.BStr)] string pGuid);
      [return: MarshalAs(UnmanagedType.BStr)]
      string GetDefaultEffectB();
   }

   [ComImport]
   [Guid("BCE0C264-622D-11D2-8CAD-00A024580902")]
   [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
   public interface IAMTimelineEffect
   {
      void EffectGetPriority(ref int pVal);
   }

   /// <summary>
   /// ComConversionLoss marks that the import lost type detail; GetSmartRecompressFormat takes a
   /// bare IntPtr, so nothing behind that pointer is marshaled and the caller handles that memory
   /// directly.
   /// </summary>
   [ComImport]
   [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
   [ComConversionLoss]
   [Guid("9EED4F00-B8A6-11D2-8023-00C0DF10D434")]
   public interface IAMTimelineGroup
   {
      void SetTimeline([MarshalAs(UnmanagedType.Interface)] IAMTimeline pTimeline);
      void GetTimeline([MarshalAs(UnmanagedType.Interface)] out IAMTimeline ppTimeline);
      void GetPriority(ref int pPriority);
      void GetMediaType(out _AMMediaType mediaType);
      void SetMediaType([In] ref _AMMediaType mediaType);
      void SetOutputFPS(double FPS);
      void GetOutputFPS(ref double pFPS);
      void SetGroupName([MarshalAs(UnmanagedType.BStr)] string pGroupName);
      [return: MarshalAs(UnmanagedType.BStr)]
      string GetGroupName();
      void SetPreviewMode(int fPreview);
      void GetPreviewMode(ref int pfPreview);
      void SetMediaTypeForVB([In] int Val);
      void GetOutputBuffering(out int pnBuffer);
      void SetOutputBuffering([In] int nBuffer);
      void SetSmartRecompressFormat(ref int pFormat);
      void GetSmartRecompressFormat(IntPtr ppFormat);
      void IsSmartRecompressFormatSet(ref int pVal);
      void IsRecompressFormatDirty(ref int pVal);
      void ClearRecompressFormatDirty();
      void SetRecompFormatFromSource([MarshalAs(UnmanagedType.Interface)] IAMTimelineSrc pSource);
   }
   #endregion
}
