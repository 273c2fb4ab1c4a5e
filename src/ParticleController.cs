/*
 * Gives other code one static Emit call that bursts particles at a tile, each in a random colour
 * from a gradient. Awake must run first, because it sets the shared instance.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class ParticleController : MonoBehaviour
{
    ParticleSystem particles;
    static ParticleController instance;

    void Awake()
    {
        instance = this;

        particles = GetComponent<ParticleSystem>();
    }

    public static void Emit(Vector2Int pos, int count, Gradient colors)
    {
        ParticleSystem.MainModule main = instance.particles.main;
        main.startColor = new ParticleSystem.MinMaxGradient(colors)
        {
            mode = ParticleSystemGradientMode.RandomColor
        };

        ParticleSystem.ShapeModule shape = instance.particles.shape;
        // The half-unit offset centres the burst on the tile, and z is shifted by -5.
        shape.position = Vec2To3(pos) + new Vector3(0.5f, 0.5f, -5);

        instance.particles.Emit(count);
    }

    static Vector3Int Vec2To3(Vector2Int vec) => new Vector3Int(vec.x, vec.y, vec.y);
}
