uniform sampler2D Texture;
varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
    // Every pixel of a 4x4 block of the 1280x720 frame takes the colour at the block's centre.
    vec2 size = vec2(1280.0, 720.0);
    vec2 centre = (floor(vTexCoord0.xy * size / 4.0) * 4.0 + 2.0) / size;
    gl_FragColor = texture2D(Texture, centre) * vFrontColor;
}
