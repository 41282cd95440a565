/// <summary>
/// A replay marker type that adds a target actor's name and an Actor.HitPoint to the shared marker
/// fields.
/// </summary>
public class ReplayAimIK : ReplayMarker
{
    public string m_TargetActorName;

    public Actor.HitPoint m_HitPoint;

    public static void AddReplayAimIK( string actor_name, float duration, string target_name, Actor.HitPoint hit_point )
    {

    }
}
