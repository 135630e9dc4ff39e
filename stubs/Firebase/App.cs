// Stand-in for Firebase's core, namespace Firebase (stubs/Firebase): the app's dependencies are always there.
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableDisabled, UnavailableInvalid, UnavailableMissing, UnavailablePermission, UnavailableUpdating, UnavailableUpdaterequired, UnavailableOther }

    public class FirebaseApp
    {
        public static DependencyStatus CheckDependencies() { return DependencyStatus.Available; }

        public static Task<DependencyStatus> FixDependenciesAsync() { return Task.FromResult(DependencyStatus.Available); }
    }
}
