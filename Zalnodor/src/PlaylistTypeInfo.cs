/*
 * Pairs a playlist type with a subtype. Both are set once in the constructor and exposed only
 * through read-only properties.
 */
namespace Zalnodor
{
  public class PlaylistTypeInfo
  {
    private PlaylistTypes _type;
    private PlaylistSubTypes _subType;

    public PlaylistTypeInfo(PlaylistTypes type, PlaylistSubTypes subType)
    {
      this._type = type;
      this._subType = subType;
    }

    public PlaylistTypes PlaylistTypes
    {
      get
      {
        return this._type;
      }
    }

    public PlaylistSubTypes PlaylistSubTypes
    {
      get
      {
        return this._subType;
      }
    }
  }
}
