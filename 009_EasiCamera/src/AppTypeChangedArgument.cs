/*
 * Carries the previous and the new InstanceItem of an instance-type change; the constructor sets
 * both public fields.
 */
namespace EasiCamera {
    public class AppTypeChangedArgument {
        public InstanceItem NewInstanceItem;
        public InstanceItem OldInstanceltem;
        public AppTypeChangedArgument(InstanceItem oldInstanceltem, InstanceItem newInstanceItem) {
            OldInstanceltem = oldInstanceltem;
            NewInstanceItem = newInstanceItem;
        }
    }
}
