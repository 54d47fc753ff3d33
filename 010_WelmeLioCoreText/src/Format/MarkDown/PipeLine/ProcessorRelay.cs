/*
 * Fans each callback out to several processors by chaining their methods into three multicast
 * delegates at construction. Processors run in the order they are enumerated, and null entries are
 * skipped.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.Text.Format.MarkDown.Elements;
using WelmeLio.Core.Text.Format.MarkDown.Interface;
namespace WelmeLio.Core.Text.Format.MarkDown.PipeLine {
/// <summary>
/// Combines one or more processors into a single delegate-backed processor.
/// </summary>
public class ProcessorRelay : IMarkDownProcessor {
	private readonly Action<IMarkDownParser> _onBegin;
	private readonly Action<IMarkDownParser, MarkDownElement> _onElement;
	private readonly Action<IMarkDownParser> _onEnd;

	public ProcessorRelay(IEnumerable<IMarkDownProcessor> processors) {
		if (processors == null) return;
		foreach (var processor in processors) {
			if (processor == null) continue;
			// A processor that appears twice in the sequence runs twice for each event.
			_onBegin += processor.OnBegin;
			_onElement += processor.OnElement;
			_onEnd += processor.OnEnd;
		}
	}

	public void OnBegin(IMarkDownParser parser) {
		// The delegates stay null when no processor was given, so each call checks before
		// invoking.
		if (_onBegin != null) _onBegin(parser);
	}

	public void OnEnd(IMarkDownParser parser) {
		if (_onEnd != null) _onEnd(parser);
	}

	public void OnElement(IMarkDownParser parser, MarkDownElement element) {
		if (_onElement != null) _onElement(parser, element);
	}
}
}
