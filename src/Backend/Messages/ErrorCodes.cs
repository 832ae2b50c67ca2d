/*
 * Status codes used by the backend: HTTP-style values below 1000, client-side codes from 1001 up,
 * and 4005. MAINTENANCE_MODE and DOUBLE_LOGIN share their values with HTTP 503 and 403.
 */
namespace TaltaTix.Backend
{
    public class ErrorCodes
    {
        public const int OK = 200;
        public const int NOT_FOUND = 404;
        public const int BAD_REQUEST = 400;

        // Client errors, let's group them
        public const int CLIENT_INPUT_ERROR = 500;

        // Technical errors
        public const int REST_RESPONSE_EXCEPTION = 1001;
        public const int TCP_RESPONSE_EXCEPTION = 1002;
        public const int CONNECTION_TIMEOUT = 1003;
        public const int FORCE_UPDATE = 1004;
        public const int MAINTENANCE_MODE = 503;
        public const int SESSION_TIMEOUT = 1006;
        public const int DISCONNECTED_FROM_SERVER = 1007;
        public const int TCP_STREAM_ERROR = 1008;
        public const int CLIENT_DISCONNECTED = 1009;
        public const int DOUBLE_LOGIN = 403;
        public const int SOCIAL_USER_NOT_FOUND = 4005;
    }
}
