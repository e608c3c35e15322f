/*
 * Shows a car prefab as a clickable UI icon. init parents and activates the button and exposes its
 * clicks as onClick. setCar swaps in a fresh copy of the car, moves it to layer 5 (Unity's UI
 * layer), scales it and centres its sprites on the button. debugDrawBounds2D draws a bounds
 * rectangle as scene-view lines.
 */
using System.Linq;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code
{
    class CarButton : MonoBehaviour {

        public IObservable<Unit> onClick;
        private CarSprites car;

        public void init(Transform parent) {
            // Passing false keeps the local layout values relative to the new parent instead of
            // preserving the world pose.
            transform.SetParent(parent, false);
            gameObject.SetActive(true);
            onClick = gameObject.uiClick();
        }

        public void setCar(CarSprites carPrefab) {
            // Only one car copy lives under a button, so the previous copy is destroyed first.
            if (car != null) Destroy(car.gameObject);
            car = Instantiate(carPrefab);
            car.transform.SetParent(transform, false);
            car.gameObject.setLayerRecursively(Layer.UI);
            // Example: iconScaleFactor 0.5 gives a uniform local scale of 15.
            car.transform.localScale = (Vector3.one * 30) * car.iconScaleFactor;

            var renderers = car.gameObject.GetComponentsInChildren<SpriteRenderer>(true);
            
            if(renderers.Any()) {
                // The combined bounds start as a zero-size box at the car root, so the root
                // position always lies inside them.
                var bounds = new Bounds(car.transform.position, Vector3.zero);
                foreach (var r in renderers) {
                    // Each sprite's world size is its pixel rect divided by pixelsPerUnit, times
                    // the world scale. For example, 200 px at 100 ppu with scale 30 gives width
                    // 60.
                    var width = r.sprite.rect.width / r.sprite.pixelsPerUnit * r.transform.lossyScale.x;
                    var height = r.sprite.rect.height / r.sprite.pixelsPerUnit * r.transform.lossyScale.y;
                    var b = new Bounds(r.transform.position, new Vector3(width, height));
                    bounds.Encapsulate(b);
                }
                // Only the centre of this box is used: the car shifts until the centre of its
                // sprite bounds sits on the button position.
                var containerBounds = new Bounds(transform.position, new Vector3(3.5f, 2.2f));
                car.transform.position += containerBounds.center - bounds.center;
            }
        }

        void debugDrawBounds2D(Bounds bounds, Color color) {
            var center = bounds.center;
            var extents = bounds.extents;
            var extentToNegative = new Vector3(extents.x, -extents.y, extents.z);
            // Four lines join the corners into a rectangle, and each line stays visible for 10
            // seconds.
            Debug.DrawLine(center + extents, center + extentToNegative, color, 10);
            Debug.DrawLine(center - extents, center + extentToNegative, color, 10);
            Debug.DrawLine(center - extents, center - extentToNegative, color, 10);
            Debug.DrawLine(center + extents, center - extentToNegative, color, 10);
        }
    }
}
