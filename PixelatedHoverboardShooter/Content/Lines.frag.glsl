varying vec4 band;

void main()
{
    // Terrain.Vertices puts y above x only within a few units of the surface: the outline.
    if (band.y > band.x)
        gl_FragColor = vec4(0.08, 0.08, 0.08, 1.0);
    else
        gl_FragColor = vec4(0.36, 0.58, 0.24, 1.0);
}
