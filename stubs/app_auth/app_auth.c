/*
 * Stand-in for the native licence engine app_auth_x64.dll / app_auth_x32.dll that
 * FENROREX.AppAuth (001_FENROREXAppAuth/src/Wrapper.cs) imports. It follows the contract
 * the C# structs fix and stands in for a licence server that always refuses: the program
 * runs in demo mode, and no key, setting or date makes it accept.
 *
 * Build (gcc; every function is cdecl, the exports are undecorated):
 *   Linux (ELF shared object under the name the DllImport asks for; the test build does this):
 *     gcc -shared -fPIC -O2 -o app_auth_x64.dll app_auth.c
 *   Windows, 64-bit:  x86_64-w64-mingw32-gcc -shared -O2 -o app_auth_x64.dll app_auth.c
 *   Windows, 32-bit:  i686-w64-mingw32-gcc -shared -O2 -static-libgcc -o app_auth_x32.dll app_auth.c
 *
 * Who frees what: the strings C# hands in stay C#'s; the engine keeps copies. The builder
 * handle is freed by the builder's dispose, the service and crypt handles by their own
 * dispose. Out strings are static (no dispose callback) except the API URL, which its
 * dispose callback frees; crypt output buffers are freed by the buffer's dispose callback.
 * Calls are reported through the log callback (level 2), except the crypt table's: C#
 * keeps the log delegate alive only with the builder and the service.
 */
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#ifdef _WIN32
#define EXPORT __declspec(dllexport)
#else
#define EXPORT
#endif

enum { NO_LICENSE_KEY = 0, INVALID_KEY = 2 };
enum { STATE_INVALID = 1 };
enum { LOG_INFO = 2 };

typedef void (*LogCallback)(int32_t level, const char *message);

typedef struct
{
    int32_t length;
    char *ptr;
    void (*dispose)(void *ptr);
} ExternString;

typedef struct
{
    int32_t is_feedback_feature_enabled;
    int32_t is_demo_mode;
    int32_t is_top_defects_feature_enabled;
} ExternPlanFeatures;

typedef struct
{
    uint32_t customer_id;
    uint32_t line_id;
    ExternPlanFeatures plan_features;
} ExternSessionData;

typedef struct
{
    ExternString token;
    ExternSessionData session_data;
} ExternAuthStateInfo;

typedef struct
{
    ExternString key;
    uint32_t activation_id;
} ExternAuth;

typedef struct
{
    ExternString first_name, last_name, company, email, address1, address2, city, state,
        post_code, country;
} ExternClient;

typedef struct
{
    uint32_t plan_id;
    ExternString plan_name;
} ExternPlanInfo;

typedef struct
{
    int32_t show;
    uint32_t repeat;
    ExternString message;
} ExternNotification;

typedef struct
{
    ExternString created_date;
    ExternString next_payment;
    int32_t product_id;
    ExternString order_number;
    ExternString license_type;
    ExternString license_key;
    ExternAuth auth;
    ExternClient client;
    ExternPlanInfo plan_info;
    ExternPlanFeatures plan_features;
    ExternNotification notification;
} ExternLicenseData;

typedef struct
{
    int32_t length;
    uint8_t *array_ptr;
    void (*dispose)(void *ptr, int32_t length);
    int32_t is_disposed; /* managed-only flag, left as it arrives */
} ExternBuffer;

typedef struct
{
    void *service;
    void (*encrypt)(void *svc, const uint8_t *src, int32_t len, ExternBuffer *dst);
    void (*decrypt)(void *svc, const uint8_t *src, int32_t len, ExternBuffer *dst);
    void (*dispose)(void *svc);
} CryptInterface;

typedef struct
{
    void *service;
    int32_t (*perform_check)(void *s, ExternLicenseData *out);
    int32_t (*perform_check_license_key)(void *s, const char *key, ExternLicenseData *out);
    void (*get_auth_info)(void *s, ExternAuthStateInfo *out);
    void (*get_api_base_url)(void *s, ExternString *out);
    void (*get_crypt_service)(void *s, CryptInterface *out);
    uint32_t (*get_state)(void *s);
    void (*dispose)(void *s);
} ServiceInterface;

typedef struct
{
    void *builder;
    void (*set_app_id)(void *b, uint32_t app_id, const char *app_str_id);
    void (*set_cache_folder)(void *b, const char *path);
    void (*set_api_path_keys)(void *b, const char *api_path_key, const char *billing_path_key);
    void (*set_app_version)(void *b, const char *version);
    void (*set_user_agent)(void *b, const char *user_agent);
    void (*set_computer_identity)(void *b, const char *computer_id, const char *computer_name);
    void (*turn_off_server_checks)(void *b);
    void (*turn_off_app_auth)(void *b);
    void (*spawn)(void *b, ServiceInterface *out);
    void (*dispose)(void *b);
    LogCallback log; /* set by C# before the call; left as it arrives */
} ServiceBuilderInterface;

/* What the builder's setters give; spawn hands it on to the service. */
typedef struct
{
    uint32_t app_id;
    char *app_str_id, *cache_folder, *api_path_key, *billing_path_key, *app_version,
        *user_agent, *computer_id, *computer_name;
    int server_checks_off, app_auth_off;
    LogCallback log;
} Settings;

typedef struct
{
    uint32_t seed;
} Crypt;

static void report(LogCallback log, const char *format, ...)
{
    char message[512];
    va_list args;

    if (log == NULL)
        return;
    va_start(args, format);
    vsnprintf(message, sizeof message, format, args);
    va_end(args);
    log(LOG_INFO, message);
}

static void keep(char **field, const char *value)
{
    free(*field);
    *field = value == NULL ? NULL : strcpy(malloc(strlen(value) + 1), value);
}

static const char *shown(const char *value)
{
    return value == NULL ? "" : value;
}

static void free_settings(Settings *s)
{
    free(s->app_str_id);
    free(s->cache_folder);
    free(s->api_path_key);
    free(s->billing_path_key);
    free(s->app_version);
    free(s->user_agent);
    free(s->computer_id);
    free(s->computer_name);
    free(s);
}

static void static_string(ExternString *s, const char *text)
{
    s->length = (int32_t)strlen(text);
    s->ptr = (char *)text;
    s->dispose = NULL;
}

static void free_string(void *ptr)
{
    free(ptr);
}

static void free_buffer(void *ptr, int32_t length)
{
    (void)length;
    free(ptr);
}

static void demo_features(ExternPlanFeatures *f)
{
    f->is_feedback_feature_enabled = 0;
    f->is_demo_mode = 1;
    f->is_top_defects_feature_enabled = 0;
}

/* ---- crypt: XOR with a key stream derived from the app id (encrypt and decrypt alike) ---- */

static void crypt_process(void *svc, const uint8_t *src, int32_t len, ExternBuffer *dst)
{
    uint32_t x = ((Crypt *)svc)->seed;
    uint8_t *out = malloc(len > 0 ? (size_t)len : 1);
    int32_t i;

    for (i = 0; i < len; i++)
    {
        x = x * 1103515245u + 12345u;
        out[i] = src[i] ^ (uint8_t)(x >> 16);
    }
    dst->length = len;
    dst->array_ptr = out;
    dst->dispose = free_buffer;
}

static void crypt_dispose(void *svc)
{
    free(svc);
}

/* ---- service ---- */

static int32_t perform_check(void *svc, ExternLicenseData *out)
{
    Settings *s = svc;

    static_string(&out->created_date, "2024-01-01");
    static_string(&out->next_payment, "2024-01-31");
    static_string(&out->license_type, "demo");
    static_string(&out->plan_info.plan_name, "Demo");
    demo_features(&out->plan_features);
    out->notification.show = 1;
    out->notification.repeat = 3600;
    static_string(&out->notification.message,
                  "No licence key: the program runs in demo mode.");
    report(s->log, "perform_check: app %u (%s): no licence key, demo mode", s->app_id,
           shown(s->app_str_id));
    return NO_LICENSE_KEY;
}

static int32_t perform_check_license_key(void *svc, const char *key, ExternLicenseData *out)
{
    (void)out;
    report(((Settings *)svc)->log, "perform_check_license_key: key \"%s\" is invalid", shown(key));
    return INVALID_KEY;
}

static void get_auth_info(void *svc, ExternAuthStateInfo *out)
{
    static_string(&out->token, "");
    out->session_data.customer_id = 0;
    out->session_data.line_id = 0;
    demo_features(&out->session_data.plan_features);
    report(((Settings *)svc)->log, "get_auth_info: not authenticated");
}

static void get_api_base_url(void *svc, ExternString *out)
{
    Settings *s = svc;
    const char *base = getenv("APP_AUTH_API_URL");
    const char *key = shown(s->api_path_key);
    size_t n;
    char *url;

    if (base == NULL || *base == '\0')
    {
        static_string(out, "");
        report(s->log, "get_api_base_url: APP_AUTH_API_URL is not set");
        return;
    }
    n = strlen(base);
    url = malloc(n + strlen(key) + 3);
    strcpy(url, base);
    if (url[n - 1] != '/')
        strcat(url, "/");
    if (*key != '\0')
    {
        strcat(url, key);
        strcat(url, "/");
    }
    out->length = (int32_t)strlen(url);
    out->ptr = url;
    out->dispose = free_string;
    report(s->log, "get_api_base_url: %s", url);
}

static void get_crypt_service(void *svc, CryptInterface *out)
{
    Settings *s = svc;
    Crypt *c = malloc(sizeof *c);

    c->seed = s->app_id ^ 0x5A17C0DEu;
    out->service = c;
    out->encrypt = crypt_process;
    out->decrypt = crypt_process;
    out->dispose = crypt_dispose;
    report(s->log, "get_crypt_service: app %u", s->app_id);
}

static uint32_t get_state(void *svc)
{
    report(((Settings *)svc)->log, "get_state: invalid");
    return STATE_INVALID;
}

static void service_dispose(void *svc)
{
    report(((Settings *)svc)->log, "service dispose");
    free_settings(svc);
}

/* ---- builder ---- */

static void set_app_id(void *b, uint32_t app_id, const char *app_str_id)
{
    Settings *s = b;

    s->app_id = app_id;
    keep(&s->app_str_id, app_str_id);
    report(s->log, "set_app_id: %u %s", app_id, shown(app_str_id));
}

static void set_cache_folder(void *b, const char *path)
{
    Settings *s = b;

    keep(&s->cache_folder, path);
    report(s->log, "set_cache_folder: %s", shown(path));
}

static void set_api_path_keys(void *b, const char *api_path_key, const char *billing_path_key)
{
    Settings *s = b;

    keep(&s->api_path_key, api_path_key);
    keep(&s->billing_path_key, billing_path_key);
    report(s->log, "set_api_path_keys: %s %s", shown(api_path_key), shown(billing_path_key));
}

static void set_app_version(void *b, const char *version)
{
    Settings *s = b;

    keep(&s->app_version, version);
    report(s->log, "set_app_version: %s", shown(version));
}

static void set_user_agent(void *b, const char *user_agent)
{
    Settings *s = b;

    keep(&s->user_agent, user_agent);
    report(s->log, "set_user_agent: %s", shown(user_agent));
}

static void set_computer_identity(void *b, const char *computer_id, const char *computer_name)
{
    Settings *s = b;

    keep(&s->computer_id, computer_id);
    keep(&s->computer_name, computer_name);
    report(s->log, "set_computer_identity: %s %s", shown(computer_id), shown(computer_name));
}

static void turn_off_server_checks(void *b)
{
    Settings *s = b;

    s->server_checks_off = 1;
    report(s->log, "turn_off_server_checks");
}

static void turn_off_app_auth(void *b)
{
    Settings *s = b;

    s->app_auth_off = 1;
    report(s->log, "turn_off_app_auth: the check still refuses");
}

static void spawn(void *b, ServiceInterface *out)
{
    Settings *s = b;
    Settings *service = malloc(sizeof *service);

    *service = *s;
    memset(s, 0, sizeof *s);
    s->log = service->log;
    out->service = service;
    out->perform_check = perform_check;
    out->perform_check_license_key = perform_check_license_key;
    out->get_auth_info = get_auth_info;
    out->get_api_base_url = get_api_base_url;
    out->get_crypt_service = get_crypt_service;
    out->get_state = get_state;
    out->dispose = service_dispose;
    report(service->log, "spawn: app %u (%s)", service->app_id, shown(service->app_str_id));
}

static void builder_dispose(void *b)
{
    report(((Settings *)b)->log, "builder dispose");
    free_settings(b);
}

static void fill_builder(ServiceBuilderInterface *sb, LogCallback log)
{
    Settings *s = calloc(1, sizeof *s);

    s->log = log;
    sb->builder = s;
    sb->set_app_id = set_app_id;
    sb->set_cache_folder = set_cache_folder;
    sb->set_api_path_keys = set_api_path_keys;
    sb->set_app_version = set_app_version;
    sb->set_user_agent = set_user_agent;
    sb->set_computer_identity = set_computer_identity;
    sb->turn_off_server_checks = turn_off_server_checks;
    sb->turn_off_app_auth = turn_off_app_auth;
    sb->spawn = spawn;
    sb->dispose = builder_dispose;
    report(log, "create_service_builder");
}

EXPORT void create_service_builder(ServiceBuilderInterface *sb)
{
    fill_builder(sb, NULL);
}

EXPORT void create_service_builder_with_logging(ServiceBuilderInterface *sb, LogCallback log)
{
    fill_builder(sb, log);
}
