/*
 * Moves the neuron to a fixed target cell while keeping its heading, and plays a coloured particle
 * effect at both ends when the target also holds a Teleport. Init builds a fresh material from a
 * shared unlit shader, spawns the particle system and then colours both through ChangeColor. Each
 * position joins a list shared by all teleports and is removed again in Destroy.
 */
using System.Collections.Generic;
using UnityEngine;
using Games.Synapse;
using UnityEngine.UI;

namespace Games.Synapse
{
    public class Teleport : Cell, ICrossable
    {
        private ParticleSystem particle;

        public enum Colour
        {
            green,
            magenta,
            orange,
            purple
        }

        /// <summary>
        /// Shared by every teleport; Remove drops only the first equal entry.
        /// </summary>
        public static List<Vector2> positions = new List<Vector2>();
        controllerScript controller;
        gridScript grid;

        public Vector2 target;
        public Colour colour;

        public void Init(Vector2 position, Vector2 newTarget, Colour colour, gridScript _grid, controllerScript _controller)
        {
            controller = _controller;
            grid = _grid;

            obj = gameObject;
            obj.name = "Teleport";

            Texture2D texture = Resources.Load<Texture2D>("Games/Synapse/013-teleport_whitescale");
            obj.GetComponent<Renderer>().material = new Material(GameBase.Instance.customUnlitColoredAlphaShader);

            Material mat = obj.GetComponent<Renderer>().material;
            mat.SetFloat("_Mode", 2f);
            obj.GetComponent<Renderer>().UpdateGIMaterials();
            mat.mainTexture = texture;

            obj.transform.SetParent(controller.gameMasterParent.transform);
            obj.transform.position = new Vector3(position.x - grid.width / 2f + 0.5f, position.y -  grid.height / 2f + 0.5f + controller.offsetY, 85);
            obj.isStatic = true;

            // Must precede ChangeColor, which reads particle.main.
            particle = Instantiate(controller.teleportParticle);
            particle.transform.SetParent(controller.gameMasterParent.transform);
            particle.transform.position = new Vector3(position.x - grid.width / 2f + 0.5f, position.y -  grid.height / 2f + 0.5f + controller.offsetY, 85);

            ChangeColor(colour);

            this.position = position;
            target = newTarget;
            positions.Add(position);
        }

        public override void Cross(Vector2 position, Vector2 incomingDir)
        {
            // Grid and controller are both given the new position. incomingDir is kept, so the
            // neuron leaves the target moving as it entered.
            grid.SetNeutronPosition(target);
            controller.neuronMovement = incomingDir;
            controller.neuronPosition = target;
            controller.PlaySoundTeleport();

            particle.Play();
            // The target's effect plays only when that cell holds another Teleport; any other
            // cell, or none, skips it.
            if((grid.getGridCell(target) as Teleport) != null)
            {
                (grid.getGridCell(target) as Teleport).PlayParticle();
            }
              
        }

        public override void Destroy()
        {
            Destroy(this);
            positions.Remove(position);
        }

        public void ChangeColor(Colour newColour)
        {
            colour = newColour;

            // main is a module handle, so setting startColor on this local copy changes the live
            // particle system.
            var particleColor = particle.main;

            // Material and particles get the same RGB; a value outside the four names leaves both
            // unchanged, though colour is still stored.
            switch (colour)
            {
                case Colour.green:
                    obj.GetComponent<MeshRenderer>().material.color = new Color(0.43f,0.84f,0);
                    particleColor.startColor = new Color(0.43f, 0.84f, 0);
                    break;
                case Colour.magenta:
                    obj.GetComponent<MeshRenderer>().material.color = new Color(0.95f, 0f, 0.39f);
                    particleColor.startColor = new Color(0.95f, 0f, 0.39f);
                    break;  
                case Colour.orange:
                    obj.GetComponent<MeshRenderer>().material.color = new Color(1f, 0.48f, 0.09f);
                    particleColor.startColor = new Color(1f, 0.48f, 0.09f);
                    break;
                case Colour.purple:
                    obj.GetComponent<MeshRenderer>().material.color = new Color(0.77f, 0.09f, 0.87f);
                    particleColor.startColor = new Color(0.77f, 0.09f, 0.87f);
                    break;
            }
        }

        public void PlayParticle()
        {
            particle.Play();
        }
    }
}
