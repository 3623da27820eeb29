using SolbeRiaLibrary.APISdk.ServiceAPI;

namespace Core.PublicService
{
    public static class PublicVariablesService
    {
        /// <summary>
        /// The user signed in to the user centre.
        /// </summary>
        public static SolbeRiaUser SolbeRia { get; } = new SolbeRiaUser();

        /// <summary>
        /// This program's ID at the user centre.
        /// </summary>
        public const string softid = "WeChatEmulatorClient";
    }
}
