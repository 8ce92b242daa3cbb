/* Stand-in for niskyline_file_store.dll: keeps files while offline, each as Store/files/<id>/ with
 * metadata.json, the file's bytes in content, and the marker ready-to-post once its last chunk came. */
#include "store.h"

void *CreateInstance(void) { return store_create("files"); }

void FreeInstance(void *store) { free(store); }

int WriteMetadata(Store *store, const char *name, SharedProperties properties, char *idBuffer)
{
    char id[64];
    new_id(id, "file");
    FILE *f = open_record(store, id, "metadata.json", "w");
    if (!f) return 1;
    fputc('{', f);
    put_field(f, "name", name);
    fputs("\"properties\":", f);
    put_properties(f, &properties);
    fputs("}\n", f);
    fclose(f);
    strcpy(idBuffer, id);
    return 0;
}

int WriteFileChunk(Store *store, const char *id, uint32_t size, const unsigned char *bytes, unsigned char finalize)
{
    FILE *f = open_record(store, id, "content", "ab");
    if (!f) return 2;
    size_t written = fwrite(bytes, 1, size, f);
    fclose(f);
    if (written != size) return 3;
    if (finalize) {
        f = open_record(store, id, "ready-to-post", "w");
        if (!f) return 4;
        fclose(f);
    }
    return 0;
}
