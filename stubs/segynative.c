/*
 * Stand-in for the native runtime that Combine_Segy imports under Windows library names
 * (MathNet.Numerics.dll, msvcrt.dll and the GSL FFT entries): memory, file streams and the
 * FFT tables, built as a Linux shared library and reached through the dllmaps in App.config.
 * It holds only the entries the program calls on its jobs.
 *
 * The program keeps pointers in 32-bit fields, so every block it is handed lies below
 * 0x80000000: such blocks are mapped at low addresses with MAP_FIXED_NOREPLACE.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <fcntl.h>
#include <stdint.h>
#include <string.h>
#include <sys/mman.h>
#include <unistd.h>

#define LOW_START 0x10000000UL
#define LOW_END 0x7fff0000UL

static uintptr_t low_hint = LOW_START;

/* A block of at least size bytes below LOW_END, its length kept in the 16 bytes before it. */
static void *low_alloc(size_t size)
{
	size_t page = (size_t)sysconf(_SC_PAGESIZE);
	size_t length = (size + 16 + page - 1) / page * page;
	uintptr_t tried = 0;
	while (tried < LOW_END - LOW_START) {
		if (low_hint + length > LOW_END)
			low_hint = LOW_START;
		void *block = mmap((void *)low_hint, length, PROT_READ | PROT_WRITE,
				   MAP_PRIVATE | MAP_ANONYMOUS | MAP_FIXED_NOREPLACE, -1, 0);
		low_hint += length;
		tried += length;
		if (block != MAP_FAILED) {
			*(size_t *)block = length;
			return (char *)block + 16;
		}
	}
	return NULL;
}

static void low_free(void *pointer)
{
	if (pointer != NULL) {
		char *block = (char *)pointer - 16;
		munmap(block, *(size_t *)block);
	}
}

void *new(uint32_t size)
{
	return low_alloc(size);
}

void delete(void *pointer)
{
	low_free(pointer);
}

void awj(void *pointer)
{
	low_free(pointer);
}

/* The FILE the program holds: only the descriptor, at a low address. */
typedef struct {
	int fd;
} LowFile;

/* Opens by the stream mode bits: 1 in, 2 out, 16 truncate (32 binary changes nothing here). */
LowFile *axu(const char *name, int mode, int protection)
{
	int flags = (mode & 1) && (mode & 2) ? O_RDWR : (mode & 2) ? O_WRONLY : O_RDONLY;
	if (mode & 2)
		flags |= O_CREAT;
	if (mode & 16)
		flags |= O_TRUNC;
	int fd = open(name, flags, 0666);
	if (fd < 0)
		return NULL;
	LowFile *file = low_alloc(sizeof(LowFile));
	if (file == NULL) {
		close(fd);
		return NULL;
	}
	file->fd = fd;
	return file;
}

int fclose(LowFile *file)
{
	int result = close(file->fd);
	low_free(file);
	return result;
}

/* A stream's FILE, held in its 32-bit slot at +104. */
static LowFile *stream_file(void *stream)
{
	return (LowFile *)(uintptr_t)*(uint32_t *)((char *)stream + 104);
}

void *awz(void *stream, char *buffer, int64_t count)
{
	LowFile *file = stream_file(stream);
	while (file != NULL && count > 0) {
		ssize_t done = read(file->fd, buffer, (size_t)count);
		if (done <= 0)
			break;
		buffer += done;
		count -= done;
	}
	return stream;
}

void *awy(void *stream, const char *buffer, int64_t count)
{
	LowFile *file = stream_file(stream);
	while (file != NULL && count > 0) {
		ssize_t done = write(file->fd, buffer, (size_t)count);
		if (done <= 0)
			break;
		buffer += done;
		count -= done;
	}
	return stream;
}

/* Seeks from the start (0), the current position (1) or the end (2). */
void *awh(void *stream, int64_t offset, int whence)
{
	LowFile *file = stream_file(stream);
	if (file != NULL)
		lseek(file->fd, offset, whence == 2 ? SEEK_END : whence == 1 ? SEEK_CUR : SEEK_SET);
	return stream;
}

/* The current position as a StreamPosition: offset at 0, file position 0 at 8, state 0 at 16. */
void *awi(void *stream, int64_t *position)
{
	LowFile *file = stream_file(stream);
	position[0] = file != NULL ? lseek(file->fd, 0, SEEK_CUR) : -1;
	position[1] = 0;
	*(int32_t *)&position[2] = 0;
	return position;
}

/* Sets the get and put areas; this stand-in reads and writes the file directly and keeps none. */
void axr(void *buffer)
{
}

/* Destroys a stream's ios part, which holds nothing in this stand-in. */
void awv(void *ios)
{
}

/*
 * The GSL FFT entries: libgsl does the transforms. Its tables and workspace lie high, so each is
 * handed to the program in a low box that holds the real pointer.
 */
static void *gsl_entry(const char *name)
{
	return dlsym(RTLD_NEXT, name);
}

static void *box(void *table)
{
	if (table == NULL)
		return NULL;
	void **boxed = low_alloc(sizeof(void *));
	*boxed = table;
	return boxed;
}

static void *unbox(void *boxed)
{
	return boxed != NULL ? *(void **)boxed : NULL;
}

#define GSL_ALLOC(name)                                                     \
	void *name(uint32_t n)                                              \
	{                                                                   \
		void *(*real)(size_t) = (void *(*)(size_t))gsl_entry(#name); \
		return box(real(n));                                        \
	}

#define GSL_FREE(name)                                                  \
	void name(void *boxed)                                          \
	{                                                               \
		void (*real)(void *) = (void (*)(void *))gsl_entry(#name); \
		real(unbox(boxed));                                     \
		low_free(boxed);                                        \
	}

#define GSL_TRANSFORM(name)                                                                  \
	int name(double *data, uint32_t stride, uint32_t n, void *wavetable, void *work)       \
	{                                                                                    \
		int (*real)(double *, size_t, size_t, void *, void *) =                      \
			(int (*)(double *, size_t, size_t, void *, void *))gsl_entry(#name); \
		return real(data, stride, n, unbox(wavetable), unbox(work));                 \
	}

GSL_ALLOC(gsl_fft_real_wavetable_alloc)
GSL_ALLOC(gsl_fft_halfcomplex_wavetable_alloc)
GSL_ALLOC(gsl_fft_real_workspace_alloc)
GSL_FREE(gsl_fft_real_wavetable_free)
GSL_FREE(gsl_fft_halfcomplex_wavetable_free)
GSL_FREE(gsl_fft_real_workspace_free)
GSL_TRANSFORM(gsl_fft_real_transform)
GSL_TRANSFORM(gsl_fft_halfcomplex_inverse)
