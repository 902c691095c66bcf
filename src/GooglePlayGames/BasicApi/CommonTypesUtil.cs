/*
 * Treats any ResponseStatus whose underlying integer value is positive as success.
 */
namespace GooglePlayGames.BasicApi {
    public class CommonTypesUtil {
        public CommonTypesUtil() {
        }
        
        public static bool StatusIsSuccess(ResponseStatus status) {
            return ((int) status) > 0;
        }
    }
}
