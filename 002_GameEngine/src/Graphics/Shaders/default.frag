#version 330 core

struct PointLight
{
    vec3 position;
    vec3 color;
    float brightness;
};

in vec3 f_color;
in vec2 f_texturePoints;
in vec3 f_worldPosition;

uniform sampler2D textureImage;
uniform int usesLighting;
uniform vec3 ambientLight;
uniform int numLights;
uniform PointLight lights[16];

out vec4 fragColor;

void main()
{
    vec4 texel = texture(textureImage, f_texturePoints);
    vec3 color = texel.rgb * f_color;

    if (usesLighting == 1)
    {
        // A light reaches as far as its brightness, fading linearly to nothing there.
        vec3 light = ambientLight;
        for (int i = 0; i < numLights && i < 16; i++)
        {
            float distance = length(lights[i].position - f_worldPosition);
            float fade = clamp(1.0 - distance / max(lights[i].brightness, 0.0001), 0.0, 1.0);
            light += lights[i].color * fade;
        }
        color *= min(light, vec3(1.0));
    }

    fragColor = vec4(color, texel.a);
}
