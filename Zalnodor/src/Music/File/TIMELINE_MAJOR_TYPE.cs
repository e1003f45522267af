namespace Zalnodor.Music.File
{
   /// <summary>
   /// Kinds of DirectShow Editing Services timeline node; values are bit flags as in qedit.h.
   /// </summary>
   public enum TIMELINE_MAJOR_TYPE
   {
      TIMELINE_MAJOR_TYPE_COMPOSITE = 1,
      TIMELINE_MAJOR_TYPE_TRACK = 2,
      TIMELINE_MAJOR_TYPE_SOURCE = 4,
      TIMELINE_MAJOR_TYPE_TRANSITION = 8,
      TIMELINE_MAJOR_TYPE_EFFECT = 16,
      TIMELINE_MAJOR_TYPE_GROUP = 128,
   }
}
