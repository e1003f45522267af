/*
 * Handler signature for auto-complete requests; a handler can set the args' AutoCompleteDataList.
 */
namespace Zalnodor
{
    public delegate void SmartPlaylistAutoCompleteDataRequestEventHandler(
        object sender, SmartPlaylistAutoCompleteDataRequestEventArgs e);
}
