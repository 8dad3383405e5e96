#version 330 core

in vec3 v_vertices;
in vec3 v_color;
in vec2 v_texturePoints;

uniform mat4 model;
uniform mat4 view;
uniform mat4 projection;

out vec3 f_color;
out vec2 f_texturePoints;
out vec3 f_worldPosition;

void main()
{
    vec4 worldPosition = model * vec4(v_vertices, 1.0);
    f_worldPosition = worldPosition.xyz;
    f_color = v_color;
    f_texturePoints = v_texturePoints;
    gl_Position = projection * view * worldPosition;
}
