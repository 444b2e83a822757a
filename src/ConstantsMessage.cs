/*
 * Holds shared UI strings for replace-data, save-map and the two-controller notice (English and
 * Japanese), plus named true/false flags for background enabling.
 */
namespace Quarriers
{
    public class ConstantsMessage
    {
        public const string Replace = "Would you like to replace the existing data?";
        public const string Save = "save this map ?";
    
        public const string NeedTwoControllers = "(It takes two controllers to battle local.)";
        public const string NeedTwoControllersJpn = "(ローカル対戦には、2つのコントローラーが必要です)";
      
        public const bool BackGroundEnable = true;
        public const bool BackGroundDisable = false;
    }
}
