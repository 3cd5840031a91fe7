/*
 * Names three renderer modes, with Default as the zero value.
 */
namespace Norvilio.OneSite.Components;

public enum RendererMode { Default = 0, Preview = 1, Design = 2 }
