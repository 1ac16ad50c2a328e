uniform vec4 OuterRadius[1];
uniform vec4 InnerRadius[1];
uniform vec4 OuterColor[1];
uniform vec4 InnerColor[1];
varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
    float d = distance(vTexCoord0.xy, vec2(0.5, 0.5));
    if (d > OuterRadius[0].x || d < InnerRadius[0].x)
        gl_FragColor = vec4(0.0, 0.0, 0.0, 0.0);
    else
        gl_FragColor = mix(InnerColor[0], OuterColor[0], (d - InnerRadius[0].x) / max(OuterRadius[0].x - InnerRadius[0].x, 0.0001));
}
