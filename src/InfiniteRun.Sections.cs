using FluffyUnderware.Curvy.Generator;
using FluffyUnderware.Curvy.Generator.Modules;

public partial class InfiniteRun
{
    /// <summary>
    /// Points a section's generator at the track spline's control points startCP..endCP and rebuilds it.
    /// </summary>
    void updateSectionGenerator(CurvyGenerator gen, int startCP, int endCP)
    {
        InputSplinePath path = gen.FindModules<InputSplinePath>()[0];
        path.Spline = TrackSpline;
        path.StartCP = TrackSpline.ControlPoints[startCP];
        path.EndCP = TrackSpline.ControlPoints[endCP];
        gen.Refresh();
    }
}
