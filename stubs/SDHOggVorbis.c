/* Stand-in for the helper exports of SDHOggVorbis.dll beyond libvorbisfile's own ov_* functions
   (which this library passes through from Debian's libvorbisfile). */
#include <errno.h>
#include <stdlib.h>
#include <vorbis/vorbisfile.h>

/* Allocates the OggVorbis_File that ov_test_callbacks fills. */
void *NewOggVorbisFile(void)
{
	return calloc(1, sizeof(OggVorbis_File));
}

/* Frees what NewOggVorbisFile allocated; ov_clear has run before. */
void DeleteOggVorbisFile(void *oggVorbisFile)
{
	free(oggVorbisFile);
}

/* libvorbisfile tells a read error from end of file by errno after a read of 0 bytes. */
void SetError(int errorOccurred)
{
	errno = errorOccurred ? EIO : 0;
}
