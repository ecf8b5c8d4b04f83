/*
 * Plain stand-in for ContactsLib.dll, the native reader of local mail programs' address books
 * that ContactImporter calls. Only the functions Program.cs calls are here.
 * A path call (and MSO_GetDefaultProfile) answers the environment variable named like the function:
 * 0 and its value when it is set, non-zero and NULL when not. Several paths are separated by "\r\n"
 * ("\n" for WLM_GetABPath, whose folders end with "/").
 * A list call reads a plain address book file, one contact a line as "Name;addr1,addr2", and answers
 * its first max non-empty lines joined by "\r\n"; vCard folders give one such line per card.
 */
#include <ctype.h>
#include <dirent.h>
#include <limits.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

static int from_environment(const char *name, char **value)
{
    *value = getenv(name);
    return *value == NULL ? 1 : 0;
}

int Thunderbird_GetABPath(char **path) { return from_environment("Thunderbird_GetABPath", path); }
int Thunderbird_GetHistoryPath(char **path) { return from_environment("Thunderbird_GetHistoryPath", path); }
int Seamonkey_GetABPath(char **path) { return from_environment("Seamonkey_GetABPath", path); }
int Seamonkey_GetHistoryPath(char **path) { return from_environment("Seamonkey_GetHistoryPath", path); }
int MSO_GetDefaultProfile(char **profile) { return from_environment("MSO_GetDefaultProfile", profile); }
int MSO_GetAutocompletePath(char **path) { return from_environment("MSO_GetAutocompletePath", path); }
int MSO_GetAutocompletePath14(char **path) { return from_environment("MSO_GetAutocompletePath14", path); }
int MSO_GetvCardPath(char **path) { return from_environment("MSO_GetvCardPath", path); }
int WLM_GetABPath(char **path) { return from_environment("WLM_GetABPath", path); }

int GetOutlookVersion(void)
{
    const char *version = getenv("GetOutlookVersion");
    return version == NULL ? 0 : atoi(version);
}

/* A growing text that the caller reads and never frees */
typedef struct
{
    char *text;
    size_t length;
    int lines;
} List;

static void append_line(List *list, const char *line, size_t length)
{
    list->text = realloc(list->text, list->length + length + 3);
    if (list->lines > 0)
    {
        memcpy(list->text + list->length, "\r\n", 2);
        list->length += 2;
    }
    memcpy(list->text + list->length, line, length);
    list->length += length;
    list->text[list->length] = '\0';
    list->lines++;
}

static int answer(List *list, char **result)
{
    *result = list->text;
    return list->lines > 0 ? 0 : 1;
}

static void trim(char *line)
{
    size_t length = strlen(line);
    while (length > 0 && isspace((unsigned char)line[length - 1]))
        line[--length] = '\0';
    size_t start = 0;
    while (isspace((unsigned char)line[start]))
        start++;
    memmove(line, line + start, length - start + 1);
}

static int read_list(const char *path, char **result, int max)
{
    List list = { NULL, 0, 0 };
    char line[4096];
    FILE *file = path == NULL ? NULL : fopen(path, "r");
    *result = NULL;
    if (file == NULL)
        return 1;
    while (list.lines < max && fgets(line, sizeof line, file) != NULL)
    {
        trim(line);
        if (line[0] != '\0')
            append_line(&list, line, strlen(line));
    }
    fclose(file);
    return answer(&list, result);
}

int Thunderbird_GetABList(const char *path, char **list, int max) { return read_list(path, list, max); }
int Thunderbird_GetHistoryList(const char *path, char **list, int max) { return read_list(path, list, max); }
int Seamonkey_GetABList(const char *path, char **list, int max) { return read_list(path, list, max); }
int Seamonkey_GetHistoryList(const char *path, char **list, int max) { return read_list(path, list, max); }
int MSO_GetABList(const char *profile, char **list) { return read_list(profile, list, INT_MAX); }
int MSO_GetAutocompleteList(const char *path, char **list, int max) { return read_list(path, list, max); }
int MSO_GetAutocompleteList14(const char *path, char **list, int max) { return read_list(path, list, max); }

/* The value of a vCard property line such as "EMAIL;TYPE=home:ann@example.com" named name, or NULL */
static const char *property_value(const char *line, const char *name)
{
    size_t length = strlen(name);
    if (strncasecmp(line, name, length) != 0 || (line[length] != ':' && line[length] != ';'))
        return NULL;
    const char *colon = strchr(line, ':');
    return colon == NULL ? NULL : colon + 1;
}

static int is_vcard_file(const struct dirent *entry)
{
    size_t length = strlen(entry->d_name);
    return length > 4 && strcasecmp(entry->d_name + length - 4, ".vcf") == 0;
}

int MSO_GetvCardList(const char *path, char **result, int max)
{
    List list = { NULL, 0, 0 };
    struct dirent **entries;
    char line[4096], card[8192];
    int count = scandir(path, &entries, is_vcard_file, alphasort);
    *result = NULL;
    if (count < 0)
        return 1;
    for (int i = 0; i < count; i++)
    {
        char name[4096], emails[4096] = "";
        const char *value;
        snprintf(card, sizeof card, "%s/%s", path, entries[i]->d_name);
        FILE *file = fopen(card, "r");
        free(entries[i]);
        if (file == NULL)
            continue;
        name[0] = '\0';
        while (fgets(line, sizeof line, file) != NULL)
        {
            trim(line);
            if ((value = property_value(line, "FN")) != NULL)
                snprintf(name, sizeof name, "%s", value);
            else if ((value = property_value(line, "EMAIL")) != NULL && value[0] != '\0')
                snprintf(emails + strlen(emails), sizeof emails - strlen(emails), "%s%s", emails[0] ? "," : "", value);
            else if (strcasecmp(line, "END:VCARD") == 0 && list.lines < max && (name[0] || emails[0]))
            {
                snprintf(card, sizeof card, "%s;%s", name, emails);
                append_line(&list, card, strlen(card));
                name[0] = emails[0] = '\0';
            }
        }
        fclose(file);
    }
    free(entries);
    return answer(&list, result);
}
